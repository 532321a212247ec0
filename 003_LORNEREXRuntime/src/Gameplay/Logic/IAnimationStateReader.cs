/*
 * Takes Animator state hashes through EnteredState and ExitedState, and exposes the current
 * AnimationState with enter and exit events.
 */
using System;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public interface IAnimationStateReader
    {
        event Action<AnimationState> StateEnter;
        event Action<AnimationState> StateExit;

        AnimationState State { get; }

        void EnteredState(int stateHash);
        void ExitedState(int stateHash);
    }
}
