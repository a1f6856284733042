/*
 * Runs the mail message stored procedures, one method each: a method creates and opens a
 * connection, builds a command whose argument values bind by position to the procedure's
 * parameters, and executes it. The selects load the first result set into a DataTable, InsertOne
 * reads the new id back from an output parameter, and the update and delete report only success.
 * Every method sets the inherited Result on both paths: on success a FluxResult tagged with
 * className, and on failure one that carries the exception. The exception is swallowed and the
 * method returns null, an empty string or false instead. The next call replaces Result, so read it
 * straight after each call.
 */
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using MIROLIX.NTF.Entities;
using MIROLIX.Flux.Result;

namespace MIROLIX.NTF.DataAccess
{
    public class MailMessage : CommonDataAccess
    {
        #region Consts

        /// <summary>
        /// Procedure names that GetStoredProcCommand looks up at run time; a missing or renamed
        /// procedure shows up only as a failed Result.
        /// </summary>
        public const string spSelectAll = "spntf_MailMessage_SelectAll";
        public const string spSelectOne = "spntf_MailMessage_SelectOne";
        public const string spInsertOne = "spntf_MailMessage_InsertOne";
        public const string spUpdateOne = "spntf_MailMessage_UpdateOne";
        public const string spDeleteOne = "spntf_MailMessage_DeleteOne";

        #endregion

        #region Local Vars

        protected string className;

        private IRowMapper<NTFMailMessage> rowMapper;

        #endregion

        #region Constructors

        /// <summary>
        /// GetType() gives the runtime type, so a subclass is tagged with its own name; for this
        /// class className becomes "MIROLIX.NTF.DataAccess.MailMessage".
        /// </summary>
        public MailMessage() : base("NTFConnection") { className = String.Format("{0}.{1}", GetType().Namespace, GetType().Name); }
        #endregion


        /// <summary>
        /// Returns the rows as a table, an empty table when the procedure yields none, or null on
        /// failure with the exception kept in Result.
        /// </summary>
        public DataTable SelectAll()
        {
            DataTable results = null;

            // This outer try also covers CreateConnection and the connection's disposal at the end
            // of the using block, which the inner catch cannot reach.
            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();

                        var cmd = wdba.Database.GetStoredProcCommand(spSelectAll);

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
        /// Same flow as SelectAll, with id as the procedure's only argument value.
        /// </summary>
        public DataTable SelectOne(string id)
        {
            DataTable results = null;

            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();

                        var cmd = wdba.Database.GetStoredProcCommand(spSelectOne, id);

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
        /// Returns the new message id, or an empty string on failure. The empty newId only fills
        /// the procedure's output parameter slot, because the positional values must match the
        /// parameter count: four inputs plus that one.
        /// </summary>
        public virtual string InsertOne(string subject, string htmlContent, string plainTextContent, string idCompany)
        {
            var newId = string.Empty;

            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();

                        var cmd = wdba.Database.GetStoredProcCommand(spInsertOne, subject, htmlContent, plainTextContent, idCompany, newId);

                        wdba.Database.ExecuteNonQuery(cmd);

                        // Read after execution; an output of DB null turns into an empty string
                        // through ToString while Result still reports success.
                        newId = wdba.Database.GetParameterValue(cmd, "IdMailMessage").ToString();

                        Result = new FluxResult(className);
                    }
                    catch (Exception ex) { Result = new FluxResult(className, ex); return string.Empty; }
                }
            }
            catch (Exception ex) { Result = new FluxResult(className, ex); return string.Empty; }

            return newId;
        }

        public virtual bool UpdateOne()
        {
            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();

                        var cmd = wdba.Database.GetStoredProcCommand(spUpdateOne, DBNull.Value);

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
        /// Returns true whenever no exception was caught, including when no row matched, since the
        /// affected row count is not checked.
        /// </summary>
        public virtual bool DeleteOne(string id)
        {
            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();

                        var cmd = wdba.Database.GetStoredProcCommand(spDeleteOne, id);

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
