/*
 * Actions of a radial button, with None as the default value 0.
 */
namespace LORNEREX.Runtime.BehaviourEditor
{
    public enum RadialButtonActionType
    {
        None, 
        Delete, 
        Unlink,
        Copy,
        Edit
    }
}
