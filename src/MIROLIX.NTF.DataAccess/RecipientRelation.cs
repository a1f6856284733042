/*
 * Reads and writes recipient reference rows through three stored procedures: a lookup by id, a
 * lookup by reference id and date, and an insert that links a mail recipient to a relation. Each
 * method opens its own connection, binds its argument values by position and sets the inherited
 * Result to success or to the caught exception. The lookups return a DataTable or null, and the
 * insert returns true or false.
 */
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using MIROLIX.NTF.Entities;
using MIROLIX.Flux.Result;

namespace MIROLIX.NTF.DataAccess
{
    public class RecipientRelation : CommonDataAccess
    {
        #region Consts

        /// <summary>
        /// The names use the RecipientReference prefix, and each is resolved only when its command
        /// is built.
        /// </summary>
        public const string spInsertOne = "spntf_RecipientReference_InsertOne";
        public const string spSelectOne = "spntf_RecipientReference_SelectOne";
        public const string spSelectByReference = "spntf_RecipientReference_SelectByReference";

        #endregion

        #region Local Vars

        protected string className;

        private IRowMapper<NTFRecipientRelation> rowMapper;

        #endregion

        #region Constructors

        /// <summary>
        /// className becomes "MIROLIX.NTF.DataAccess.RecipientRelation" and tags every FluxResult
        /// this object sets.
        /// </summary>
        public RecipientRelation() : base("NTFConnection") { className = String.Format("{0}.{1}", GetType().Namespace, GetType().Name); }
        #endregion

        /// <summary>
        /// Returns the matching rows, an empty table when the procedure returns none, or null on
        /// failure.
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
        /// Both values are strings. dateReference is passed as text unparsed, so any conversion to
        /// a date happens beyond this method.
        /// </summary>
        public DataTable SelectByReference(string idReference, string dateReference)
        {
            DataTable results = null;

            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();

                        var cmd = wdba.Database.GetStoredProcCommand(spSelectByReference, idReference, dateReference);

                        IDataReader dr;

                        // A reader failure returns null here, before a table exists.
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
        /// Returns only true or false, with no new id. The four values match the procedure's four
        /// parameters one for one, and dateRelation is passed as text like dateReference above.
        /// Unlike the inserts in the other classes, this one is not virtual.
        /// </summary>
        public bool InsertOne(string idMailRecipient, string idRelation, string dateRelation, string commentsRelation)
        {
            try
            {
                using (DbConnection connection = wdba.Database.CreateConnection())
                {
                    try
                    {
                        connection.Open();

                        var cmd = wdba.Database.GetStoredProcCommand(spInsertOne, idMailRecipient, idRelation, dateRelation, commentsRelation);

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
