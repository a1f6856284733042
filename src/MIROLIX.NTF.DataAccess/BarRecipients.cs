/*
 * Wraps the bar-recipient stored procedures for rows that link a bar message to a user, as the
 * UpdateOne values idBarMessage and idUser show. Each row carries showed, readed and discarded
 * status fields with comments. The read methods return DataTables for one id, for a user's
 * history, for the bar notification, or for all rows. SelectNotShowed instead returns a count as a
 * string taken from an output parameter. The update methods each set a different subset of the
 * status fields, and one bulk method takes no recipient id. All calls run positional
 * stored-procedure commands on the inherited wdba.Database, store a FluxResult in Result, and
 * report failure as null, an empty string or false instead of throwing.
 */
using System;
using System.Data;
using MIROLIX.NTF.Entities;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using MIROLIX.Flux.Result;

namespace MIROLIX.NTF.DataAccess
{
    /// <summary>
    /// Each public method creates its own connection, so calls are independent except that each one
    /// overwrites Result.
    /// </summary>
    public class BarRecipients : CommonDataAccess
    {
        #region "Stored Procedures"
        public const string spSelectAll = "spntf_BarRecipients_SelectAll";
        public const string spSelectOne = "spntf_BarRecipients_SelectOne";
        public const string spInsertOne = "spntf_BarRecipients_InsertOne";
        public const string spUpdateOne = "spntf_BarRecipients_UpdateOne";
        public const string spDeleteOne = "spntf_BarRecipients_DeleteOne";
        public const string spSelectNotShowed = "spntf_BarRecipients_SelectNotShowed";
        public const string spSelectForHistory = "spntf_BarRecipients_SelectForHistory";
        public const string spSelectForBarNotification = "spntf_BarRecipients_SelectForBarNotification";
        public const string spUpdateDiscardedFromBar = "spntf_BarRecipients_UpdateDiscardedFromBar";
        public const string spUpdateShowedStatus = "spntf_BarRecipients_UpdateShowed";
        public const string spUpdateReadedStatus = "spntf_BarRecipients_UpdateReaded";
        public const string spUpdateDiscardedAll = "spntf_BarRecipients_UpdateDiscardedAll";
        #endregion

        /// <summary>
        /// Type name recorded as the source of each FluxResult, set once in the constructor.
        /// </summary>
        protected string className;

        /// <summary>
        /// Constructor
        /// </summary>
        public BarRecipients()
            : base("NTFConnection")
        {
            // Uses the runtime type, giving MIROLIX.NTF.DataAccess.BarRecipients here, or a
            // subclass's own name.
            className = string.Format("{0}.{1}", GetType().Namespace, GetType().Name);
        }

        public DataTable SelectAll()
        {
            // Reads every recipient row into a new DataTable. Null means an error recorded in
            // Result; an empty table means there are no rows.
            DataTable DT;
            try
            {
                using (DbConnection DbCon = wdba.Database.CreateConnection())
                {
                    try
                    {
                        DbCon.Open();
                        DbCommand DbComm = null;
                        IDataReader DR = null;
                        try
                        {
                            DbComm = wdba.Database.GetStoredProcCommand(spSelectAll);
                            DR = wdba.Database.ExecuteReader(DbComm);
                        }
                        catch (Exception eee)
                        {
                            Result = new FluxResult(className, eee);
                            return null;
                        }
                        DT = new DataTable();
                        DT.Load(DR);
                        DR.Close();
                        Result = new FluxResult(className);
                    }
                    catch (Exception SelectAllEx)
                    {
                        Result = new FluxResult(className, SelectAllEx);
                        return null;
                    }
                    finally
                    {
                    }
                }
            }
            catch (Exception SelectAllUlt)
            {
                Result = new FluxResult(className, SelectAllUlt);
                return null;
            }


            return DT;
        }

        /// <summary>
        /// Returns a user's recipient rows for history, built the same way as SelectAll. The
        /// procedure receives idCompany before idUser, the reverse of SelectNotShowed's signature.
        /// Because both are strings, swapping the arguments at a call site compiles and silently
        /// queries the wrong ids.
        /// </summary>
        public DataTable SelectForHistory(string idCompany, string idUser)
        {
            DataTable DT;
            try
            {
                using (DbConnection DbCon = wdba.Database.CreateConnection())
                {
                    try
                    {
                        DbCon.Open();
                        DbCommand DbComm = null;
                        IDataReader DR = null;
                        try
                        {
                            DbComm = wdba.Database.GetStoredProcCommand(spSelectForHistory, idCompany, idUser);
                            DR = wdba.Database.ExecuteReader(DbComm);
                        }
                        catch (Exception eee)
                        {
                            Result = new FluxResult(className, eee);
                            return null;
                        }
                        DT = new DataTable();
                        DT.Load(DR);
                        DR.Close();
                        Result = new FluxResult(className);
                    }
                    catch (Exception SelectForHistoryEx)
                    {
                        Result = new FluxResult(className, SelectForHistoryEx);
                        return null;
                    }
                    finally
                    {
                    }
                }
            }
            catch (Exception SelectForHistoryUlt)
            {
                Result = new FluxResult(className, SelectForHistoryUlt);
                return null;
            }


            return DT;
        }

        /// <summary>
        /// Returns the not-showed count as a string rather than an int. Any failure returns the
        /// value held so far, normally string.Empty, so callers must handle an empty string before
        /// parsing it.
        /// </summary>
        public virtual string SelectNotShowed(string idUser, string idCompany)
        {
            string cntNotShowed = string.Empty;
            try
            {
                using (DbConnection DbCon = wdba.Database.CreateConnection())
                {
                    try
                    {
                        DbCon.Open();

                        try
                        {
                            // DBNull.Value fills the first parameter, the output read back as
                            // CntNotShowed, and idUser and idCompany follow in that order.
                            DbCommand DbComm = wdba.Database.GetStoredProcCommand(spSelectNotShowed,
                                DBNull.Value,
                                idUser,
                                idCompany);
                            // ExecuteNonQuery is enough here because the count comes back through
                            // the output parameter, not through a result set.
                            wdba.Database.ExecuteNonQuery(DbComm);
                            // Convert.ToString maps a DBNull output to an empty string; a count of
                            // 3, for example, comes back as "3".
                            cntNotShowed = Convert.ToString(wdba.Database.GetParameterValue(DbComm, "CntNotShowed"));
                            Result = new FluxResult(className);
                        }
                        catch (Exception SelectNotShowedExOne)
                        {
                            Result = new FluxResult(className, SelectNotShowedExOne);
                            return cntNotShowed;
                        }
                        finally
                        {
                        }
                    }
                    catch (Exception SelectNotShowedEx)
                    {
                        Result = new FluxResult(className, SelectNotShowedEx);
                        return cntNotShowed;
                    }
                    finally
                    {
                    }
                }
            }
            catch (Exception SelectNotShowedUlt)
            {
                // This outermost catch does not return; control falls through to the shared return
                // below with the same value.
                Result = new FluxResult(className, SelectNotShowedUlt);
            }
            return cntNotShowed;
        }

        /// <summary>
        /// Same flow and the same idCompany-then-idUser value order as SelectForHistory, but it
        /// calls the bar-notification procedure.
        /// </summary>
        public DataTable SelectForBarNotification(string idCompany, string idUser)
        {
            DataTable DT;
            try
            {
                using (DbConnection DbCon = wdba.Database.CreateConnection())
                {
                    try
                    {
                        DbCon.Open();
                        DbCommand DbComm = null;
                        IDataReader DR = null;
                        try
                        {
                            DbComm = wdba.Database.GetStoredProcCommand(spSelectForBarNotification, idCompany, idUser);
                            DR = wdba.Database.ExecuteReader(DbComm);
                        }
                        catch (Exception eee)
                        {
                            Result = new FluxResult(className, eee);
                            return null;
                        }
                        DT = new DataTable();
                        DT.Load(DR);
                        DR.Close();
                        Result = new FluxResult(className);
                    }
                    catch (Exception SelectForBarNotificationEx)
                    {
                        Result = new FluxResult(className, SelectForBarNotificationEx);
                        return null;
                    }
                    finally
                    {
                    }
                }
            }
            catch (Exception SelectForBarNotificationUlt)
            {
                Result = new FluxResult(className, SelectForBarNotificationUlt);
                return null;
            }


            return DT;
        }

        /// <summary>
        /// Reads one recipient by id. An unknown id returns an empty table, not null.
        /// </summary>
        public DataTable SelectOne(string id)
        {
            DataTable DT;
            try
            {
                using (DbConnection DbCon = wdba.Database.CreateConnection())
                {
                    try
                    {
                        DbCon.Open();
                        DbCommand DbComm = null;
                        IDataReader DR = null;
                        try
                        {
                            DbComm = wdba.Database.GetStoredProcCommand(spSelectOne, id);
                            DR = wdba.Database.ExecuteReader(DbComm);
                        }
                        catch (Exception eee)
                        {
                            Result = new FluxResult(className, eee);
                            return null;
                        }
                        DT = new DataTable();
                        DT.Load(DR);
                        DR.Close();
                        Result = new FluxResult(className);
                    }
                    catch (Exception SelectOneEx)
                    {
                        Result = new FluxResult(className, SelectOneEx);
                        return null;
                    }
                    finally
                    {
                    }
                }
            }
            catch (Exception SelectOneUlt)
            {
                Result = new FluxResult(className, SelectOneUlt);
                return null;
            }


            return DT;
        }


        public virtual Boolean InsertOne()
        {
            try
            {
                using (DbConnection DbCon = wdba.Database.CreateConnection())
                {
                    try
                    {
                        DbCon.Open();
                        DbCommand DbComm = wdba.Database.GetStoredProcCommand(spInsertOne,
                            DBNull.Value);
                        wdba.Database.ExecuteNonQuery(DbComm);
                        Result = new FluxResult(className);
                    }
                    catch (Exception InsertExOne)
                    {
                        Result = new FluxResult(className, InsertExOne);
                        return false;
                    }
                    finally
                    {
                    }
                }
            }
            catch (Exception InsertEx)
            {
                Result = new FluxResult(className, InsertEx);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Overwrites the showed, readed and discarded fields of one recipient in one call. The
        /// nine values go positionally in signature order. Statuses are plain ints, and this class
        /// defines no status codes.
        /// </summary>
        public virtual Boolean UpdateOne(string idBarRecipient, string idBarMessage, string idUser, int showedStatus, string showedComments, int readedStatus, string readedComments, int discardedStatus, string discardedComments)
        {
            try
            {
                using (DbConnection DbCon = wdba.Database.CreateConnection())
                {
                    try
                    {
                        DbCon.Open();
                        DbCommand DbComm = wdba.Database.GetStoredProcCommand(spUpdateOne,
                            idBarRecipient, idBarMessage, idUser, showedStatus, showedComments, readedStatus, readedComments, discardedStatus, discardedComments);
                        wdba.Database.ExecuteNonQuery(DbComm);
                        Result = new FluxResult(className);
                    }
                    catch (Exception UpdateExOne)
                    {
                        Result = new FluxResult(className, UpdateExOne);
                        return false;
                    }
                    finally
                    {
                    }
                }
            }
            catch (Exception UpdateEx)
            {
                Result = new FluxResult(className, UpdateEx);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets the readed and discarded fields together in one procedure call, passing no showed
        /// values. The id comes first, then the values in signature order.
        /// </summary>
        public virtual Boolean UpdateDiscardedFromBar(string idBarRecipient, int readedStatus, string readedComments, int discardedStatus, string discardedComments)
        {
            try
            {
                using (DbConnection DbCon = wdba.Database.CreateConnection())
                {
                    try
                    {
                        DbCon.Open();
                        DbCommand DbComm = wdba.Database.GetStoredProcCommand(spUpdateDiscardedFromBar,
                            idBarRecipient, readedStatus, readedComments, discardedStatus, discardedComments);
                        wdba.Database.ExecuteNonQuery(DbComm);
                        Result = new FluxResult(className);
                    }
                    catch (Exception UpdateExOne)
                    {
                        Result = new FluxResult(className, UpdateExOne);
                        return false;
                    }
                    finally
                    {
                    }
                }
            }
            catch (Exception UpdateEx)
            {
                Result = new FluxResult(className, UpdateEx);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets the showed status, date and comment. The date comes from the caller, and this class
        /// never reads the clock.
        /// </summary>
        public virtual Boolean UpdateShowed(string idBarRecipient, int showedStatus, DateTime showedDate, string showedComments)
        {
            try
            {
                using (DbConnection DbCon = wdba.Database.CreateConnection())
                {
                    try
                    {
                        DbCon.Open();
                        DbCommand DbComm = wdba.Database.GetStoredProcCommand(spUpdateShowedStatus,
                            idBarRecipient, showedStatus, showedDate, showedComments);
                        wdba.Database.ExecuteNonQuery(DbComm);
                        Result = new FluxResult(className);
                    }
                    catch (Exception UpdateExOne)
                    {
                        Result = new FluxResult(className, UpdateExOne);
                        return false;
                    }
                    finally
                    {
                    }
                }
            }
            catch (Exception UpdateEx)
            {
                Result = new FluxResult(className, UpdateEx);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets only the readed status and comment. Unlike UpdateShowed, it takes no date.
        /// </summary>
        public virtual Boolean UpdateReaded(string idBarRecipient, int readedStatus, string readedComments)
        {
            try
            {
                using (DbConnection DbCon = wdba.Database.CreateConnection())
                {
                    try
                    {
                        DbCon.Open();
                        DbCommand DbComm = wdba.Database.GetStoredProcCommand(spUpdateReadedStatus,
                            idBarRecipient, readedStatus, readedComments);
                        wdba.Database.ExecuteNonQuery(DbComm);
                        Result = new FluxResult(className);
                    }
                    catch (Exception UpdateExOne)
                    {
                        Result = new FluxResult(className, UpdateExOne);
                        return false;
                    }
                    finally
                    {
                    }
                }
            }
            catch (Exception UpdateEx)
            {
                Result = new FluxResult(className, UpdateEx);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Bulk update with no recipient id. lastDiscarded, discardedStatus, discardedDate and
        /// discardedComments go to the procedure in that order, and the procedure decides which
        /// rows change. It returns true whenever no exception occurs, even if nothing changed.
        /// </summary>
        public virtual Boolean UpdateDiscardedAll(DateTime lastDiscarded, int discardedStatus, DateTime discardedDate, string discardedComments)
        {
            try
            {
                using (DbConnection DbCon = wdba.Database.CreateConnection())
                {
                    try
                    {
                        DbCon.Open();
                        DbCommand DbComm = wdba.Database.GetStoredProcCommand(spUpdateDiscardedAll,
                            lastDiscarded, discardedStatus, discardedDate, discardedComments);
                        wdba.Database.ExecuteNonQuery(DbComm);
                        Result = new FluxResult(className);
                    }
                    catch (Exception UpdateExOne)
                    {
                        Result = new FluxResult(className, UpdateExOne);
                        return false;
                    }
                    finally
                    {
                    }
                }
            }
            catch (Exception UpdateEx)
            {
                Result = new FluxResult(className, UpdateEx);
                return false;
            }
            return true;
        }


        /// <summary>
        /// Deletes one recipient by id. True only means no exception occurred, because the
        /// affected-row count is not checked.
        /// </summary>
        public virtual Boolean DeleteOne(string id)
        {
            try
            {
                using (DbConnection DbCon = wdba.Database.CreateConnection())
                {
                    try
                    {
                        DbCon.Open();
                        DbCommand DbComm = wdba.Database.GetStoredProcCommand(spDeleteOne, id);
                        wdba.Database.ExecuteNonQuery(DbComm);
                        Result = new FluxResult(className);
                    }
                    catch (Exception DeleteExOne)
                    {
                        Result = new FluxResult(className, DeleteExOne);
                        return false;
                    }
                    finally
                    {
                    }
                }
            }
            catch (Exception DeleteEx)
            {
                Result = new FluxResult(className, DeleteEx);
                return false;
            }
            return true;
        }
    }
}
