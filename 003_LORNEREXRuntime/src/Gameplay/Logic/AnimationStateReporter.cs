/*
 * AnimationStateReporter is an animator state behaviour that forwards each state enter and exit,
 * as the state's short-name hash, to the IAnimationStateReader component on the animator's
 * GameObject. The reader is looked up lazily on the first callback and then cached.
 */
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public class AnimationStateReporter : StateMachineBehaviour
    {
        private IAnimationStateReader _animationStateReader;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);

            SetAnimationStateReader(animator);

            // shortNameHash is the value that Animator.StringToHash gives for the bare state name,
            // which is what the reader's StateFor compares against.
            _animationStateReader.EnteredState(stateInfo.shortNameHash);
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);

            SetAnimationStateReader(animator);

            _animationStateReader.ExitedState(stateInfo.shortNameHash);
        }

        private void SetAnimationStateReader(Component animator)
        {
            // The component lookup is repeated only while no reader has been found, so a missing
            // component is searched for again on every callback.
            if (_animationStateReader != null)
                return;

            _animationStateReader = animator.gameObject.GetComponent<IAnimationStateReader>();
        }
    }
}
