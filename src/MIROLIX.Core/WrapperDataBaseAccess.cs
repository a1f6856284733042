using Microsoft.Practices.EnterpriseLibrary.Data;

namespace MIROLIX.Core
{
    /// <summary>
    /// The Enterprise Library Database of a named connection
    /// </summary>
    public class WrapperDataBaseAccess
    {
        public Database Database { get; }

        public WrapperDataBaseAccess(string connectionName)
        {
            Database = DatabaseFactory.CreateDatabase(connectionName);
        }
    }
}
