/*
 * Stores and reads alert schedules through stored procedures: select by alert definition, select a
 * schedule's mail list, insert, update, record the last execution time, and delete by alert
 * definition. Each method opens a connection, builds a command whose values bind to the
 * procedure's parameters by position, executes it and sets the inherited Result to success or to
 * the caught exception. InsertOne and UpdateOne turn most null strings into database NULLs before
 * sending. The selects return a DataTable or null; the others return true or false, so callers
 * check the return or Result.
 */
using System;
using System.Data;
using System.Data.Common;

using Microsoft.Practices.EnterpriseLibrary.Data;
using MIROLIX.NTF.Entities;
using MIROLIX.Flux.Result;

namespace MIROLIX.NTF.DataAccess
{
    public class Schedule : CommonDataAccess
    {
        #region Consts

        /// <summary>
        /// Procedure names, each resolved only when its command is built.
        /// </summary>
        public const string spInsertOne = "spntf_Schedule_InsertOne";
        public const string spSelectToMailList = "spntf_Schedule_SelectToMailList";
        public const string spUpdateLastExecute = "spntf_Schedule_UpdateLastExecute";
        public const string spUpdateOne = "spntf_Schedule_UpdateOne";
        public const string spSelectByAlertDefinition = "spntf_Schedule_SelectByAlertDefinition";
        public const string spDeleteByAlertDefinition = "spntf_Schedule_DeleteByAlertDefinition";

        #endregion

        #region Local Vars

        protected string className;

        private IRowMapper<NTFMailMessage> rowMapper;

        #endregion

        #region Constructors

        /// <summary>
        /// className becomes "MIROLIX.NTF.DataAccess.Schedule" for each FluxResult this object
        /// sets.
        /// </summary>
        public Schedule() : base("NTFConnection") { className = String.Format("{0}.{1}", GetType().Namespace, GetType().Name); }
        #endregion


        /// <summary>
        /// Returns the schedule rows for one alert definition, an empty table when the procedure
        /// yields none, or null on failure.
        /// </summary>
        public DataTable SelectByAlertDefinition(string IdAlertDefinition)
        {
            DataTable results = null;

            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();

                        var cmd = wdba.Database.GetStoredProcCommand(spSelectByAlertDefinition, IdAlertDefinition);

                        IDataReader dr;

                        try { dr = wdba.Database.ExecuteReader(cmd); }
                        catch (Exception ex) { Result = new FluxResult(className, ex); return null; }

                        results = new DataTable();
                        results.Load(dr);
                        dr.Close();


                        Result = new FluxResult(className);
                    }
                    catch (Exception ex) { Result = new FluxResult(className, ex); return null; }
                }
            }
            catch (Exception ex) { Result = new FluxResult(className, ex); return null; }

            return results;
        }

        /// <summary>
        /// Same flow, keyed by schedule id, with the rows coming from the mail list procedure.
        /// </summary>
        public DataTable SelectToMailList(string IdSchedule)
        {
            DataTable results = null;

            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();

                        var cmd = wdba.Database.GetStoredProcCommand(spSelectToMailList, IdSchedule);

                        IDataReader dr;

                        // A failure to execute returns null before any table is built.
                        try { dr = wdba.Database.ExecuteReader(cmd); }
                        catch (Exception ex) { Result = new FluxResult(className, ex); return null; }

                        results = new DataTable();
                        results.Load(dr);
                        dr.Close();


                        Result = new FluxResult(className);
                    }
                    catch (Exception ex) { Result = new FluxResult(className, ex); return null; }
                }
            }
            catch (Exception ex) { Result = new FluxResult(className, ex); return null; }

            return results;
        }

        /// <summary>
        /// Returns true when the insert ran without an exception. No new schedule id is read back
        /// from the command.
        /// </summary>
        public virtual bool InsertOne(string IdAlertDefinition, string ToMailListXML, string ToMailListJSON, string DataType, string ScheduleFrequencyType, int ScheduleEvery, int ScheduleSpecificDay, string ScheduleFrequencyOnceAt, int ScheduleFrequencyEvery, string ScheduleFrequencyDailyType, string ScheduleFrequencyStartingAt, string ScheduleFrequencyEndingAt, DateTime? ScheduleStartDate, DateTime? ScheduleEndDate, string IdUserInsert, bool IsDisabled)
        {
            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();

                        // Each mapped string goes through ?? (object)DBNull.Value, where the cast
                        // gives both sides a common type, so a null reference is sent as a
                        // database NULL; the ints and the bool can never be null and go as they
                        // are. The leading DB null fills the procedure's first parameter and
                        // shifts every later value one position: IdAlertDefinition binds to the
                        // second parameter and ToMailListXML to the third. The value count must
                        // equal the procedure's parameter count, or the command cannot be built.
                        var cmd = wdba.Database.GetStoredProcCommand(spInsertOne, DBNull.Value, IdAlertDefinition ?? (object)DBNull.Value, ToMailListXML ?? (object)DBNull.Value, DataType ?? (object)DBNull.Value, ScheduleFrequencyType ?? (object)DBNull.Value, ScheduleEvery, ScheduleSpecificDay, ScheduleFrequencyOnceAt ?? (object)DBNull.Value, ScheduleFrequencyEvery, ScheduleFrequencyDailyType ?? (object)DBNull.Value, ScheduleFrequencyStartingAt ?? (object)DBNull.Value, ScheduleFrequencyEndingAt ?? (object)DBNull.Value, ScheduleStartDate, ScheduleEndDate, IdUserInsert ?? (object)DBNull.Value, IsDisabled);

                        wdba.Database.ExecuteNonQuery(cmd);

                        Result = new FluxResult(className);
                    }
                    catch (Exception ex) { Result = new FluxResult(className, ex); return false; }
                }
            }
            catch (Exception ex) { Result = new FluxResult(className, ex); return false; }
            return true;
        }

        /// <summary>
        /// Returns true when the update ran without an exception. Its value order differs from
        /// InsertOne's, so each procedure's parameter list has to be matched separately.
        /// </summary>
        public virtual bool UpdateOne(string IdSchedule, string ToMailListXML, string ToMailListJSON, string DataType, string ScheduleFrequencyType, int ScheduleEvery, int ScheduleSpecificDay, string ScheduleFrequencyOnceAt, int ScheduleFrequencyEvery, string ScheduleFrequencyDailyType, string ScheduleFrequencyStartingAt, string ScheduleFrequencyEndingAt, DateTime? ScheduleStartDate, DateTime? ScheduleEndDate, string IdUserUpdate, bool IsDisabled)
        {
            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();

                        // IdSchedule is the first value and, unlike the strings after it, has no
                        // null mapping. There is no leading DB null here, so ToMailListXML binds
                        // to the second parameter.
                        var cmd = wdba.Database.GetStoredProcCommand(spUpdateOne, IdSchedule, ToMailListXML ?? (object)DBNull.Value, DataType ?? (object)DBNull.Value, ScheduleFrequencyType ?? (object)DBNull.Value, ScheduleEvery, ScheduleSpecificDay, ScheduleFrequencyOnceAt ?? (object)DBNull.Value, ScheduleFrequencyEvery, ScheduleFrequencyDailyType ?? (object)DBNull.Value, ScheduleFrequencyStartingAt ?? (object)DBNull.Value, ScheduleFrequencyEndingAt ?? (object)DBNull.Value, ScheduleStartDate, ScheduleEndDate, IdUserUpdate ?? (object)DBNull.Value, IsDisabled);

                        wdba.Database.ExecuteNonQuery(cmd);

                        Result = new FluxResult(className);
                    }
                    catch (Exception ex) { Result = new FluxResult(className, ex); return false; }
                }
            }
            catch (Exception ex) { Result = new FluxResult(className, ex); return false; }
            return true;
        }

        /// <summary>
        /// Records lastExecute for one schedule; DateTime is a value type, so it is never sent as
        /// null.
        /// </summary>
        public virtual bool UpdateLastExecute(string idSchedule, DateTime lastExecute)
        {
            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();

                        var cmd = wdba.Database.GetStoredProcCommand(spUpdateLastExecute, idSchedule, lastExecute);

                        wdba.Database.ExecuteNonQuery(cmd);

                        Result = new FluxResult(className);
                    }
                    catch (Exception ex) { Result = new FluxResult(className, ex); return false; }
                }
            }
            catch (Exception ex) { Result = new FluxResult(className, ex); return false; }
            return true;
        }

        /// <summary>
        /// Returns true when no exception was caught, whether the procedure removed any schedules
        /// or none, since no row count is read.
        /// </summary>
        public virtual bool DeleteByAlertDefinition(string idAlertDefinition)
        {
            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();

                        var cmd = wdba.Database.GetStoredProcCommand(spDeleteByAlertDefinition, idAlertDefinition);

                        wdba.Database.ExecuteNonQuery(cmd);

                        Result = new FluxResult(className);
                    }
                    catch (Exception ex) { Result = new FluxResult(className, ex); return false; }
                }
            }
            catch (Exception ex) { Result = new FluxResult(className, ex); return false; }
            return true;
        }

    }
}
