/*
 * Animation states, with Unknown as the default value 0.
 */
namespace LORNEREX.Runtime.Gameplay.Logic
{
    public enum AnimationState
    {
        Unknown,
        Idle,
        Attack,
        Walking,
        Died
    }
}
