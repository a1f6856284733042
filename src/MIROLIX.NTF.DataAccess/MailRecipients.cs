/*
 * Runs the mail recipient stored procedures, plus a status update keyed by mail message id, each
 * through the same steps: open a connection, build a command with positional argument values,
 * execute, then set the inherited Result. The selects return a DataTable or null, InsertOne
 * returns the new recipient id or an empty string, and the update, status and delete methods
 * return true or false. Exceptions are caught and stored in Result tagged with className, so
 * callers must check Result or the null, empty or false return.
 */
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using MIROLIX.NTF.Entities;
using MIROLIX.Flux.Result;

namespace MIROLIX.NTF.DataAccess
{
    public class MailRecipients : CommonDataAccess
    {
        #region Consts

        public const string spSelectAll = "spntf_MailRecipients_SelectAll";
        public const string spSelectOne = "spntf_MailRecipients_SelectOne";
        public const string spInsertOne = "spntf_MailRecipients_InsertOne";
        public const string spUpdateOne = "spntf_MailRecipients_UpdateOne";
        public const string spDeleteOne = "spntf_MailRecipients_DeleteOne";
        /// <summary>
        /// This procedure name carries the MailMessage prefix. UpdateStatusByMailMessage passes it
        /// the message id, status, comments and error, in that order.
        /// </summary>
        public const string spUpdateStatusByMailMessage = "spntf_MailMessage_UpdateStatusByMailMessage";

        #endregion

        #region Local Vars

        protected string className;

        private IRowMapper<NTFMailMessage> rowMapper;

        #endregion

        #region Constructors

        /// <summary>
        /// For this class className becomes "MIROLIX.NTF.DataAccess.MailRecipients"; a subclass
        /// would get its own runtime name.
        /// </summary>
        public MailRecipients() : base("NTFConnection") { className = String.Format("{0}.{1}", GetType().Namespace, GetType().Name); }
        #endregion


        /// <summary>
        /// Returns all rows from the select-all procedure, an empty table when there are none, or
        /// null on failure.
        /// </summary>
        public DataTable SelectAll()
        {
            DataTable results = null;

            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();

                        var cmd = wdba.Database.GetStoredProcCommand(spSelectAll);

                        IDataReader dr;

                        // A failure while executing is caught here and returns null before any
                        // table is created; later failures fall to the catch below.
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
        /// Passes id as the single argument value; when the procedure returns no rows the table is
        /// empty rather than null.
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
        /// Returns the new recipient id, or an empty string on failure. toUsers, ccUsers and
        /// bccUsers go to the procedure as given. The empty newId only fills the output parameter
        /// position, so that the five values match the procedure's parameter count.
        /// </summary>
        public virtual string InsertOne(string idMailMessage, string toUsers, string ccUsers, string bccUsers)
        {
            var newId = string.Empty;

            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();

                        var cmd = wdba.Database.GetStoredProcCommand(spInsertOne, idMailMessage, toUsers, ccUsers, bccUsers, newId);

                        wdba.Database.ExecuteNonQuery(cmd);

                        // The name must match the procedure's output parameter; a failed lookup
                        // throws and is caught, giving an empty string.
                        newId = wdba.Database.GetParameterValue(cmd, "IdMailRecipient").ToString();

                        Result = new FluxResult(className);
                    }
                    catch (Exception ex) { Result = new FluxResult(className, ex); return string.Empty; }
                }
            }
            catch (Exception ex) { Result = new FluxResult(className, ex); return string.Empty; }

            return newId;
        }

        /// <summary>
        /// Values bind by position in exactly this order: the two ids, the three address lists,
        /// then status, comments and error. Reordering either the signature or the procedure's
        /// parameters breaks the call.
        /// </summary>
        public virtual bool UpdateOne(string IdMailRecipients, string IdMailMessage, string toUsers, string ccUsers, string bccUsers, int emailedStatus, string emailedComments, string emailedError)
        {
            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();

                        var cmd = wdba.Database.GetStoredProcCommand(spUpdateOne, IdMailRecipients, IdMailMessage, toUsers, ccUsers, bccUsers, emailedStatus, emailedComments, emailedError);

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
        /// Unlike UpdateOne, it takes no recipient id: the mail message id is the first argument,
        /// followed by status, comments and error.
        /// </summary>
        public virtual bool UpdateStatusByMailMessage(string idMailMessage, int status, string comments, string error)
        {
            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();

                        var cmd = wdba.Database.GetStoredProcCommand(spUpdateStatusByMailMessage, idMailMessage, status, comments, error);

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
        /// Returns false on any caught exception and true otherwise, whether or not a row was
        /// removed.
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
