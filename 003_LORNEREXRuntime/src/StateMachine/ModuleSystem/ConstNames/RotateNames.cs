/*
 * Holds four direction strings as constants named Up, Down, Right and Left. The class has no
 * behavior.
 */
namespace LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames
{
    public class RotateNames
    {
        public const string Up = "СЕВЕР";
        public const string Down = "ЮГ";
        public const string Right = "ВОСТОК";
        public const string Left = "ЗАПАД";
    }
}
