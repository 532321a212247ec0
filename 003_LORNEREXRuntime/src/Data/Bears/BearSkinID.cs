/*
 * Bear skin ids. Only None exists, with value 0.
 */
namespace LORNEREX.Runtime.Data.Bears
{
    public enum BearSkinID
    {
        None
    }
}
