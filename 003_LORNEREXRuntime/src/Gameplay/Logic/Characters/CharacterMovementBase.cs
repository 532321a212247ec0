/*
 * Base for character movement. It exposes the NavMeshAgent speed and shared constants and leaves
 * MoveTo and Stun for subclasses. It also manages a looping movement sound attached to the
 * character's GameObject.
 */
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using UnityEngine;
using UnityEngine.AI;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters
{
    public abstract class CharacterMovementBase : MonoBehaviour
    {
        [SerializeField] protected SoundsID MovementSoundID = SoundsID.BortnikMove;
        
        public const float ReachedDistanceEpsilon = 0.1f;
        public const float SmallestNavMeshAgentRadius = 0.01f;

        public NavMeshAgent NavMeshAgent;

        private readonly LoopingSfx moveSfx;
        private ISoundService _soundService;

        public virtual Vector3 CurrentCourse => transform.forward;

        private void OnDestroy()
        {
            StopMoveSFX();
        }

        public float GetVelocity() => NavMeshAgent.velocity.magnitude;

        public virtual void MoveTo(Vector3 target)
        {
            
        }
        
        public virtual void Stun(float duration)
        {
            
        }

        /// <summary>
        /// Not marked for injection here; a subclass has to call it before PlayMoveSFX, StopMoveSFX
        /// or OnDestroy use the sound service.
        /// </summary>
        protected void Construct(ISoundService soundService)
        {
            _soundService = soundService;
        }

        protected void PlayMoveSFX()
        {
            // Checks first so that repeated calls while moving keep one loop instead of starting
            // another.
            if(!_soundService.IsLoopingPlaying(MovementSoundID, gameObject))
                _soundService.TryPlayLoopingAttachedToObject(MovementSoundID, gameObject, out LoopingSfx sfx);
        }

        protected void StopMoveSFX()
        {
            // Stops only a loop that is playing, so calling it while idle does nothing.
            if(_soundService.IsLoopingPlaying(MovementSoundID, gameObject))
                _soundService.StopLoopingAttachedToObject(MovementSoundID, gameObject);
        }
    }
}
