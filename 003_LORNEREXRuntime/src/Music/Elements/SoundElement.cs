/*
 * Thin wrapper over one serialized AudioSource: the four-argument Play configures clip, loop and
 * volume before starting, while the parameterless Play, SetVolume and Stop act on whatever is
 * already configured.
 */
using UnityEngine;

namespace LORNEREX.Runtime.Music.Elements
{
    public class SoundElement : MonoBehaviour
    {
        [SerializeField]
        private AudioSource _audioSource;
        
        public bool IsPlaying => _audioSource.isPlaying;
        public float Volume => _audioSource.volume;

        /// <summary>
        /// These settings stay on the source, so a later Play() replays the same clip with the same
        /// loop flag and volume.
        /// </summary>
        public void Play(AudioClip clip, float volume, bool isLoop = false)
        {
            _audioSource.clip = clip;
            _audioSource.loop = isLoop;
            _audioSource.volume = volume;
            Play();
        }

        public void Play()
        {
            _audioSource.Play();
        }

        public void SetVolume(float volume)
        {
            _audioSource.volume = volume;
        }

        public void Stop()
        {
            _audioSource.Stop();
        }
    }
}
