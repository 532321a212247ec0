/*
 * Plays ambient sound on a single SoundElement created by the first PlayAmbient and reused
 * afterwards, so each new ambient replaces the one playing. An unknown ID leaves the current sound
 * as it was, and StopAmbient does nothing before the first play.
 */
using LORNEREX.Runtime.Music.Elements;
using LORNEREX.Runtime.Music.Providers;
using LORNEREX.Runtime.Sounds;

namespace LORNEREX.Runtime.Music.Services
{
    internal class AmbientSoundService
    {
        private readonly SoundElementFactory _factory;
        private readonly ISoundsProvider _soundsProvider;
        private SoundElement _ambientSound;

        public AmbientSoundService(
            SoundElementFactory factory,
            ISoundsProvider soundsProvider)
        {
            _soundsProvider = soundsProvider;
            _factory = factory;
        }

        public void PlayAmbient(SoundsID ambientSoundType)
        {
            // Unity's == null is also true for a destroyed element, which is then recreated; the
            // element is created even when the ID turns out to be unknown.
            if (_ambientSound == null)
            {
                _ambientSound = CreateElement();
            }

            var clip = GetClipContainer(ambientSoundType);

            if (clip != null)
            {
                _ambientSound.Play(clip.AudioClip, clip.Volume, clip.IsLoop);
            }
        }

        public void StopAmbient()
        {
            if (_ambientSound != null)
            {
                _ambientSound.Stop();
            }
        }

        private AudioClipContainer GetClipContainer(SoundsID mainThemeType)
        {
            _soundsProvider.TryGet(mainThemeType, out var clip);
            return clip;
        }

        private SoundElement CreateElement()
        {
            return _factory.Create();
        }
    }
}
