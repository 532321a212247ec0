/*
 * Plays voice clips one at a time on StandardSfx elements taken from the SfxContainer voice pool.
 * Only the latest element is kept, so Stop and the default stopPrevious affect just that one.
 */
using LORNEREX.Runtime.Music.Providers;
using LORNEREX.Runtime.Sounds;
using UnityEngine;

namespace LORNEREX.Runtime.Music.Elements
{
    public class VoiceService
    {
        private readonly SfxContainer _sfxContainer;

        private StandardSfx _sfx;

        public VoiceService(SfxContainer sfxContainer)
        {
            _sfxContainer = sfxContainer;
        }
        
        public void Play(AudioClip clip, bool stopPrevious = true)
        {
            if (stopPrevious)
            {
                Stop();
            }
            
            // With stopPrevious true, a null or destroyed clip just stops the current voice.
            if (!clip)
            {
                return;
            }
            
            _sfx = _sfxContainer.VoicePool.GetFreeElement(Vector3.zero, Quaternion.identity);
            _sfx.Init(SoundsID.None, new AudioClipContainer
            {
                AudioClip = clip,
                Volume = 1.0f,
                IsLoop = false,
                IsCanChangePitch = false,
                IsHaveLimitCallFrequency = false
            });

            _sfx.Play();
        }
        
        public void Stop()
        {
            // Unity's object check skips an element that was never taken or has been destroyed.
            if (_sfx && _sfx.enabled)
            {
                _sfx.Stop();
            }
        }
    }
}
