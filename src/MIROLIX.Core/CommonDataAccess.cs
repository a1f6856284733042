/*
 * Base for data-access classes: opens the Enterprise Library Database of a named connection and
 * exposes a settable FluxResult.
 */
using MIROLIX.Flux.Result;

namespace MIROLIX.Core
{
    public class CommonDataAccess
    {
        protected WrapperDataBaseAccess wdba;

        public FluxResult Result { get; set; }

        public CommonDataAccess(string connectionName)
        {
            wdba = new WrapperDataBaseAccess(connectionName);
        }
    }
}
