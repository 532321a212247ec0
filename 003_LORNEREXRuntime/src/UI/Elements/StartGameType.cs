/*
 * None is the first member and so the default value of the enum.
 */
namespace LORNEREX.Runtime.UI.Elements
{
    public enum StartGameType
    {
        None,
        NewGame,
        Continue,
    }
}
