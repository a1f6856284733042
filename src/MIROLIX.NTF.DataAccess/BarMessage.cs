/*
 * Wraps the bar-message stored procedures: reading all messages or one message into a DataTable,
 * inserting a message and returning its new id, and updating or deleting. It inherits the
 * connection and the Result property from CommonDataAccess and uses the same pattern as the other
 * data-access classes here. Each call opens a connection, runs one positional stored-procedure
 * command and records a FluxResult carrying the class name. Failure is reported as null, an empty
 * string or false rather than thrown.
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
    /// Unlike in Alert, the procedure names below are public constants, so code outside the class
    /// can refer to them.
    /// </summary>
    public class BarMessage : CommonDataAccess
    {
        #region "Stored Procedures"
        public const string spSelectAll = "spntf_BarMessage_SelectAll";
        public const string spSelectOne = "spntf_BarMessage_SelectOne";
        public const string spInsertOne = "spntf_BarMessage_InsertOne";
        public const string spUpdateOne = "spntf_BarMessage_UpdateOne";
        public const string spDeleteOne = "spntf_BarMessage_DeleteOne";
        #endregion

        protected string className;
        private IRowMapper<NTFMailMessage> rowMapper;

        /// <summary>
        /// Constructor
        /// </summary>
        public BarMessage()
            : base("NTFConnection")
        {
            // Built from the runtime type, giving MIROLIX.NTF.DataAccess.BarMessage here, or a
            // subclass's own name.
            className = string.Format("{0}.{1}", GetType().Namespace, GetType().Name);
        }

        public DataTable SelectAll()
        {
            // Loads every bar message into a new DataTable. A failure at any of the three try
            // levels returns null with the exception in Result, while no rows gives an empty
            // table.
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
        /// Same flow as SelectAll, with the id as the procedure's only value. An unknown id yields
        /// an empty table rather than null.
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


        /// <summary>
        /// Returns the new message id, or string.Empty when any step fails.
        /// </summary>
        public virtual string InsertOne(string idUser, string subject, string htmlContent, string plainTextContent, string classIcon, string description, string idMailMessage, string idCompany)
        {
            string _idBarMessage = string.Empty;
            try
            {
                using (DbConnection DbCon = wdba.Database.CreateConnection())
                {
                    try
                    {
                        DbCon.Open();
                        // Values are positional, so their order must match the procedure. The
                        // trailing _idBarMessage, still empty at this point, fills the last
                        // parameter, whose value is read back as IdBarMessage. Unlike
                        // Alert.InsertOne, null arguments are passed as they are rather than
                        // replaced with DBNull.Value.
                        DbCommand DbComm = wdba.Database.GetStoredProcCommand(spInsertOne,
                            idUser,
                            subject,
                            htmlContent,
                            plainTextContent,
                            classIcon,
                            description,
                            idMailMessage,
                            idCompany, _idBarMessage);
                        wdba.Database.ExecuteNonQuery(DbComm);
                        // ToString on a DBNull output gives an empty string. A null value would
                        // throw here, be caught below and also return string.Empty.
                        _idBarMessage = wdba.Database.GetParameterValue(DbComm, "IdBarMessage").ToString();
                        Result = new FluxResult(className);
                    }
                    catch (Exception InsertExOne)
                    {
                        Result = new FluxResult(className, InsertExOne);
                        // Returns a literal empty string, so a failure after the id was read still
                        // yields empty.
                        return string.Empty;
                    }
                }
            }
            catch (Exception InsertEx)
            {
                Result = new FluxResult(className, InsertEx);
                return string.Empty;
            }
            return _idBarMessage;
        }



        public virtual Boolean UpdateOne()
        {
            try
            {
                using (DbConnection DbCon = wdba.Database.CreateConnection())
                {
                    try
                    {
                        DbCon.Open();
                        DbCommand DbComm = wdba.Database.GetStoredProcCommand(spUpdateOne,
                            DBNull.Value);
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
        /// Deletes by id. True only means no exception occurred, because the affected-row count
        /// from ExecuteNonQuery is ignored.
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
