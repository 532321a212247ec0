/*
 * Scene-side base for ability objects, exposing the movement and animator wrappers that subclasses
 * create.
 */
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public abstract class AbilityMonoBase : MonoBehaviour
    {
        public abstract AbilityMovement Movement { get; protected set; }

        public abstract AbilityAnimator Animator { get; protected set; }
    }
}
