// Stand-in for Enterprise Library Data's Database, on MySqlConnector (MariaDB stands in for SQL Server).
using System;
using System.Data;
using System.Data.Common;
using MySqlConnector;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public class Database
    {
        private readonly string connectionString;

        public Database(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public DbConnection CreateConnection()
        {
            return new MySqlConnection(connectionString);
        }

        /// <summary>
        /// A command for the stored procedure, its parameters derived from the server and given the values in order.
        /// </summary>
        public DbCommand GetStoredProcCommand(string storedProcedureName, params object[] parameterValues)
        {
            var command = new MySqlCommand(storedProcedureName) { CommandType = CommandType.StoredProcedure };
            using (var connection = new MySqlConnection(connectionString))
            {
                connection.Open();
                command.Connection = connection;
                // This stub derives the parameters over a new connection on every call, while
                // Enterprise Library caches the derived parameters for each stored procedure and
                // connection string.
                MySqlCommandBuilder.DeriveParameters(command);
                command.Connection = null;
            }
            if (parameterValues.Length != command.Parameters.Count)
                throw new InvalidOperationException(string.Format("{0} takes {1} values, {2} were given.", storedProcedureName, command.Parameters.Count, parameterValues.Length));
            for (int i = 0; i < parameterValues.Length; i++)
                command.Parameters[i].Value = parameterValues[i] ?? DBNull.Value;
            return command;
        }

        public IDataReader ExecuteReader(DbCommand command)
        {
            var connection = CreateConnection();
            try
            {
                connection.Open();
                command.Connection = connection;
                return command.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                connection.Dispose();
                throw;
            }
        }

        public int ExecuteNonQuery(DbCommand command)
        {
            using (var connection = CreateConnection())
            {
                connection.Open();
                command.Connection = connection;
                return command.ExecuteNonQuery();
            }
        }

        public object GetParameterValue(DbCommand command, string name)
        {
            return command.Parameters[name].Value;
        }
    }
}
