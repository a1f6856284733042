// Stand-in for Enterprise Library Data: the Database of a connection named in the caller's config file (<connectionStrings>).
using System.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public static class DatabaseFactory
    {
        public static Database CreateDatabase(string name)
        {
            var settings = ConfigurationManager.ConnectionStrings[name];
            if (settings == null)
                throw new ConfigurationErrorsException(string.Format("Connection string '{0}' not found in the config file.", name));
            return new Database(settings.ConnectionString);
        }
    }
}
