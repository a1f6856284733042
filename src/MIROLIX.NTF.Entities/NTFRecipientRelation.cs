/*
 * Declares an empty entity class that has no members to set or read.
 */
namespace MIROLIX.NTF.Entities
{
    public class NTFRecipientRelation
    {
    }
}
