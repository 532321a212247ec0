/*
 * Scene component that exposes a bear's movement and animator through the ability base class. Both
 * properties hold only what Construct assigns.
 */
using LORNEREX.Runtime.Gameplay.Services;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public class BearView : AbilityMonoBase
    {
        private readonly BattleState _battleState;
        public override AbilityMovement Movement { get; protected set; }
        public override AbilityAnimator Animator { get; protected set; }

        public void Construct(AbilityMovement movement, AbilityAnimator animator)
        {
            Movement = movement;
            Animator = animator;
        }
    }
}
