/*
 * Plays background music on two SoundElements: the main one and a spare used for crossfades.
 * PlayMainTheme switches at once. PlayMainThemeWithTransition runs a coroutine that fades the main
 * element out and the spare in, then swaps the two fields so the new clip ends up on
 * _mainThemeSound. Both methods first cancel a running transition and silence the spare, and an
 * unknown ID changes nothing.
 */
using System.Collections;
using LORNEREX.Runtime.Music.Elements;
using LORNEREX.Runtime.Music.Providers;
using LORNEREX.Runtime.Sounds;
using BRAMENEX.CoroutineRunnerService;
using UnityEngine;

namespace LORNEREX.Runtime.Music.Services
{
    internal class MainThemeSoundService
    {
        private readonly SoundElementFactory _factory;
        private readonly ICoroutineRunner _coroutineRunner;
        private readonly ISoundsProvider _soundsProvider;
        private SoundElement _mainThemeSound;
        private SoundElement _additionalElement;
        private Coroutine _transitionCoroutine;
        
        public MainThemeSoundService(
            SoundElementFactory factory,
            ICoroutineRunner coroutineRunner,
            ISoundsProvider soundsProvider)
        {
            _coroutineRunner = coroutineRunner;
            _soundsProvider = soundsProvider;
            _factory = factory;
        }

        public void PlayMainTheme(SoundsID mainThemeType)
        {
            if (_mainThemeSound == null)
            {
                _mainThemeSound = CreateElement();
            }
            var clip = GetClipContainer(mainThemeType);

            if (clip != null)
            {
                _coroutineRunner.StopCoroutine(_transitionCoroutine);
                if (_additionalElement != null)
                {
                    // An interrupted crossfade may have left the new clip half-faded on the spare,
                    // so it is stopped here.
                    TurnOffAdditionalSoundElement();
                }
                _mainThemeSound.Play(clip.AudioClip, clip.Volume, clip.IsLoop);
            }
        }

        public void PlayMainThemeWithTransition(SoundsID mainThemeType, float transitionTime)
        {
            if (_mainThemeSound == null)
            {
                _mainThemeSound = CreateElement();
            }
            var clip = GetClipContainer(mainThemeType);

            if (clip == null)
            {
                return;
            }
            
            _coroutineRunner.StopCoroutine(_transitionCoroutine);

            if (_additionalElement != null)
            {
                TurnOffAdditionalSoundElement();
            }

            _transitionCoroutine = _coroutineRunner.StartCoroutine(ClipTransition(clip, transitionTime));
        }

        private IEnumerator ClipTransition(AudioClipContainer clipContainer, float duration)
        {
            if (_additionalElement == null)
            {
                _additionalElement = CreateElement();
            }

            float currentDuration = 0;
            // Reads the current volume, so a fade interrupted midway continues from that level
            // instead of jumping back up.
            float startedVolume = _mainThemeSound.Volume;
            _additionalElement.Stop();
            // The incoming clip starts silent and is raised by the loop.
            _additionalElement.Play(clipContainer.AudioClip, 0f, clipContainer.IsLoop);

            while (currentDuration <= duration)
            {
                // Example: duration 2 with 0.5 s elapsed gives amount 0.25, so a main at 0.8 drops
                // to 0.6 and an incoming clip of volume 1 rises to 0.25.
                var amount = Mathf.Clamp01(currentDuration / duration); 
                
                _mainThemeSound.SetVolume(Mathf.Lerp(startedVolume, 0f, amount));
                _additionalElement.SetVolume(Mathf.Lerp(0f, clipContainer.Volume, amount));
                yield return null;
                // Unscaled time keeps the fade running in real time when Time.timeScale is paused
                // or changed.
                currentDuration += Time.unscaledDeltaTime;
            }

            (_mainThemeSound, _additionalElement) = (_additionalElement, _mainThemeSound);
            // After the swap the old main is the spare, so it is stopped and silenced; the new
            // main is then pinned to its configured volume, since the last loop step may stop
            // short of amount 1.
            TurnOffAdditionalSoundElement();
            _mainThemeSound.SetVolume(clipContainer.Volume);
        }

        private void TurnOffAdditionalSoundElement()
        {
            _additionalElement.Stop();
            _additionalElement.SetVolume(0f);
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
