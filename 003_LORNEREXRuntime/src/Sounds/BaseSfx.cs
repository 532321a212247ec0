/*
 * Pooled sound effect wrapping one AudioSource. Each Init overload sets it up from a clip
 * container: as a 2D sound, as a 3D sound at a position, or as a 3D sound that follows a target
 * object. Stop halts playback and hands the component back to its pool by deactivating its game
 * object. While a target is set, Update moves the sound onto the target each frame and stops it
 * once the target is destroyed.
 */
using LORNEREX.Runtime.Music.Providers;
using UnityEngine;

namespace LORNEREX.Runtime.Sounds
{
    public class BaseSfx : MonoBehaviour
    {
        protected bool IsInitialized;
        protected bool IsTargetSet;
        private GameObject _targetGameObject;

        public AudioSource AudioSource;
        
        public bool IsPlaying => AudioSource != null && AudioSource.clip != null && AudioSource.isPlaying;
        public bool IsCanChangePitch { get; private set; }
        
        public SoundsID Id { get; private set; }
        
        public void Init(SoundsID soundsID, AudioClipContainer clipContainer)
        {
            // Every setting is reset, including IsTargetSet and pitch, because a pooled instance
            // may still carry the state of its previous use.
            IsInitialized = true;
            IsTargetSet = false;
            AudioSource.clip = clipContainer.AudioClip;
            AudioSource.volume = clipContainer.Volume;
            AudioSource.loop = clipContainer.IsLoop;
            AudioSource.spatialize = false;
            AudioSource.spatialBlend = 0f;
            AudioSource.pitch = 1f;
            IsCanChangePitch = clipContainer.IsCanChangePitch;
            Id = soundsID;
        }

        public void Init(SoundsID soundsID, AudioClipContainer clipContainer, Vector3 position)
        {
            Init(soundsID, clipContainer);
            
            // Positioned sounds switch to full 3D blend; the plain Init resets these to 2D.
            AudioSource.spatialize = true;
            AudioSource.spatialBlend = 1f;
            
            transform.position = position;
        }

        public void Init(SoundsID soundsID, AudioClipContainer clipContainer, GameObject target)
        {
            // The target's position is copied once here so the first frame is already in place;
            // after that, Update keeps it in sync.
            Init(soundsID, clipContainer, target.transform.position);
            _targetGameObject = target;
            IsTargetSet = true;
        }

        public void SetPosition(Vector3 position)
        {
            transform.position = position;
        }

        public void Play()
        {
            AudioSource.Play(); 
        }

        public void Stop()
        {
            AudioSource.Stop();
            ReturnToPool();
        }

        public void SetPitch(float pitch)
        {
            // The null check only guards this method; Init and Play use AudioSource without
            // checking.
            if (AudioSource != null)
            {
                AudioSource.pitch = pitch;
            }
        }

        protected virtual void Update()
        {
            if (IsTargetSet)
            {
                // Unity's overloaded == reports a destroyed object as null. A destroyed target
                // therefore stops the sound and frees it, and the flag is cleared first so this
                // branch does not run again.
                if (_targetGameObject == null)
                {
                    IsTargetSet = false;
                    Stop();
                    return;
                }
                
                transform.position = _targetGameObject.transform.position;
            }
        }

        /// <summary>
        /// Returning to the pool means only deactivating the game object; the component keeps its
        /// settings until the next Init.
        /// </summary>
        private void ReturnToPool()
        {
            gameObject.SetActive(false);
        }
    }
}
