/*
 * Gives this assembly's data-access classes a base whose connection name defaults to
 * NTFConnection.
 */
using MIROLIX.Core;

namespace MIROLIX.NTF.DataAccess
{
    public class CommonDataAccess : MIROLIX.Core.CommonDataAccess
    {
        public CommonDataAccess(string connectionName = "NTFConnection")
            : base(connectionName)
        {
        }
    }
}
