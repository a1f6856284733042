// Stand-in for Enterprise Library Data's row mapper type: only named as a field type by MIROLIX.NTF.DataAccess.
namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public interface IRowMapper<TResult>
    {
    }
}
