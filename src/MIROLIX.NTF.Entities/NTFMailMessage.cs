/*
 * Declares an empty entity class with no fields or methods.
 */
namespace MIROLIX.NTF.Entities
{
    public class NTFMailMessage
    {
    }
}
