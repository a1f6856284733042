/*
 * Wraps the alert-definition stored procedures in a data-access class that returns a DataTable, a
 * new id or a success flag. Every public method follows the same path. It creates a connection
 * from the inherited wdba.Database and builds a stored-procedure command whose positional values
 * must match the procedure's parameter order. It then executes the command and stores a FluxResult
 * in the inherited Result. Exceptions are caught at up to three nested levels, recorded in Result
 * together with the exception, and signalled by null, an empty string or false instead of being
 * thrown. Calls share only className and Result, so Result describes the latest call made on this
 * instance.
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
    /// Bound to the NTFConnection connection through the base constructor. Because Result is per
    /// instance, a caller that shares one instance must read Result right after the call it cares
    /// about.
    /// </summary>
    public class Alert : CommonDataAccess
    {
        #region "Stored Procedures"
        /// <summary>
        /// These names are resolved by GetStoredProcCommand at run time. Each procedure's parameter
        /// list must still match, in order, the values the matching method passes.
        /// </summary>
        private const string spSelectOne = "spntf_Alert_SelectOne";
        private const string spSelectAll = "spntf_Alert_SelectAll";
        private const string spInsertOne = "spntf_Alert_InsertOne";
        private const string spSelectToMailList = "spntf_Schedule_SelectToMailList";
        private const string spUpdateOne = "spntf_Alert_UpdateOne";
        private const string spDeleteOne = "spntf_Alert_DeleteOne";
        private const string spDeleteAlertAndSchedule = "spntf_Alert_DeleteAlertAndSchedule";
        private const string spSelectParametersByAlertDefinition = "spntf_Alert_SelectParametersByAlertDefinition";
        #endregion

        /// <summary>
        /// Full type name used as the source of every FluxResult, so success and error reports can
        /// be traced to this class.
        /// </summary>
        protected string className;
        private IRowMapper<NTFMailMessage> rowMapper;

        /// <summary>
        /// Constructor
        /// </summary>
        public Alert()
            : base("NTFConnection")
        {
            // Uses the runtime type, so a subclass records its own name; for this class the value
            // is MIROLIX.NTF.DataAccess.Alert.
            className = string.Format("{0}.{1}", GetType().Namespace, GetType().Name);
        }

        /// <summary>
        /// Select Alert
        /// </summary>
        /// <returns>DataTable instance | null if exception occurs</returns>
        public DataTable SelectOne(string IdAlertDefinition)
        {
            // Fetches the rows for one alert definition. The id is the only positional value given
            // to spSelectOne, and the reader's rows are copied into a new DataTable. An id that
            // matches nothing gives a table with columns but zero rows, not null.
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
                            DbComm = wdba.Database.GetStoredProcCommand(spSelectOne, IdAlertDefinition);
                            // This inner catch covers only building and executing the command, and
                            // it returns null before any table is created.
                            DR = wdba.Database.ExecuteReader(DbComm);
                        }
                        catch (Exception eee)
                        {
                            Result = new FluxResult(className, eee);
                            return null;
                        }
                        DT = new DataTable();
                        // Load reads the whole result set into memory, so the reader can be closed
                        // straight after. An exception thrown inside Load lands in the middle
                        // catch and also yields null.
                        DT.Load(DR);
                        DR.Close();
                        // Success is recorded only after the table is fully loaded, so every null
                        // return comes with an error Result.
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
                // Outermost catch covers failures when creating or disposing the connection, which
                // the inner handlers do not reach.
                Result = new FluxResult(className, SelectOneUlt);
                return null;
            }


            return DT;
        }

        /// <summary>
        /// Select all alerts
        /// </summary>
        /// <returns>A DataTable instance | null if exception occurs</returns>
        public DataTable SelectAll()
        {
            // Same flow as SelectOne, but the procedure gets no values, so all alert rows come
            // back. Null means failure; an empty table means there are no alerts.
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
        /// Select the parameters of an alert definition
        /// </summary>
        /// <returns>DataTable instance | null if exception occurs</returns>
        public DataTable SelectParametersByAlertDefinition(string IdAlertDefinition)
        {
            // Same flow as SelectOne, passing the alert definition id to the parameters procedure.
            // The table has whatever columns that procedure returns.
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
                            DbComm = wdba.Database.GetStoredProcCommand(spSelectParametersByAlertDefinition, IdAlertDefinition);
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
                    catch (Exception SelectParamEx)
                    {
                        Result = new FluxResult(className, SelectParamEx);
                        return null;
                    }
                    finally
                    {
                    }
                }
            }
            catch (Exception SelectParamUlt)
            {
                Result = new FluxResult(className, SelectParamUlt);
                return null;
            }


            return DT;
        }

        /// <summary>
        /// Insert Alert
        /// </summary>
        /// <returns>Id of the new alert definition | Empty string otherwise</returns>
        public virtual string InsertOne(string Name, string Description, string SubjectTemplate, byte[] BodyTemplate, string SourceXML, string DataType, string ShowAlertOn, string IdUserCreator, Boolean IsDisabled, string IdCompany)
        {
            // Starts empty, so any failure before the output value is read returns string.Empty,
            // as the summary promises.
            string IdAlertDefinition = string.Empty;
            try
            {
                using (DbConnection DbCon = wdba.Database.CreateConnection())
                {
                    try
                    {
                        DbCon.Open();
                        // The leading DBNull.Value fills the procedure's first parameter, the slot
                        // UpdateOne fills with the id, and its value is read back as
                        // IdAlertDefinition after execution. Each null string or byte array
                        // becomes DBNull.Value; the (object) cast is needed because ?? requires a
                        // common type for string and DBNull.
                        DbCommand DbComm = wdba.Database.GetStoredProcCommand(spInsertOne,
                            DBNull.Value,
                            Name ?? (object)DBNull.Value,
                            Description ?? (object)DBNull.Value,
                            SubjectTemplate ?? (object)DBNull.Value,
                            BodyTemplate ?? (object)DBNull.Value,
                            SourceXML ?? (object)DBNull.Value,
                            DataType ?? (object)DBNull.Value,
                            ShowAlertOn ?? (object)DBNull.Value,
                            IdUserCreator ?? (object)DBNull.Value,
                            IsDisabled,
                            IdCompany ?? (object)DBNull.Value);
                        wdba.Database.ExecuteNonQuery(DbComm);
                        // Convert.ToString turns a DBNull or null output into an empty string. A
                        // procedure that sets no id therefore returns the same value as a failure,
                        // and only Result, which is a success here, tells the two apart.
                        IdAlertDefinition = Convert.ToString(wdba.Database.GetParameterValue(DbComm, "IdAlertDefinition"));
                        Result = new FluxResult(className);
                    }
                    catch (Exception InsertExOne)
                    {
                        Result = new FluxResult(className, InsertExOne);
                        // Returns the variable rather than a literal; it is still empty unless the
                        // failure happened after the id was read.
                        return IdAlertDefinition;
                    }
                    finally
                    {
                    }
                }
            }
            catch (Exception InsertEx)
            {
                Result = new FluxResult(className, InsertEx);
                return IdAlertDefinition;
            }
            return IdAlertDefinition;
        }

        /// <summary>
        /// Update Alert
        /// </summary>
        /// <returns>True when operation was ok | False otherwise</returns>
        public virtual Boolean UpdateOne(string IdAlertDefinition, string Name, string Description, string SubjectTemplate, byte[] BodyTemplate, string SourceXML, string DataType, string ShowAlertOn, string IdUserUpdate, Boolean IsDisabled, string IdCompany)
        {
            // Passes the id first, then the same ten fields in the same order as InsertOne, with
            // IdUserUpdate in the position InsertOne uses for IdUserCreator. Null fields become
            // DBNull.Value.
            try
            {
                using (DbConnection DbCon = wdba.Database.CreateConnection())
                {
                    try
                    {
                        DbCon.Open();
                        DbCommand DbComm = wdba.Database.GetStoredProcCommand(spUpdateOne,
                            IdAlertDefinition,
                            Name ?? (object)DBNull.Value,
                            Description ?? (object)DBNull.Value,
                            SubjectTemplate ?? (object)DBNull.Value,
                            BodyTemplate ?? (object)DBNull.Value,
                            SourceXML ?? (object)DBNull.Value,
                            DataType ?? (object)DBNull.Value,
                            ShowAlertOn ?? (object)DBNull.Value,
                            IdUserUpdate ?? (object)DBNull.Value,
                            IsDisabled,
                            IdCompany ?? (object)DBNull.Value);
                        // The affected-row count from ExecuteNonQuery is discarded, so updating an
                        // id that does not exist still returns true.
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
        /// Delete one Alert
        /// </summary>
        public virtual Boolean DeleteOne(string id)
        {
            // Runs the single-id delete procedure. True means only that no exception occurred, not
            // that a row was removed.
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

        /// <summary>
        /// Delete one Alert and Schedule
        /// </summary>
        public virtual Boolean DeleteAlertAndSchedule(string id)
        {
            // Same as DeleteOne but calls the procedure that also removes the schedule. No
            // transaction is opened here, so whether the two deletions happen together depends on
            // the procedure.
            try
            {
                using (DbConnection DbCon = wdba.Database.CreateConnection())
                {
                    try
                    {
                        DbCon.Open();
                        DbCommand DbComm = wdba.Database.GetStoredProcCommand(spDeleteAlertAndSchedule, id);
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
