/*
 * Classifies a parsed line as a command, enter, exit or event name, or as none.
 */
namespace LORNEREX.Runtime.StateMachine.HSM.Utilities.ParseHelper
{
    public enum LineType
    {
        None,
        Command,
        Enter,
        Exit,
        EventName,
    }
}
