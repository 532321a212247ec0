/*
 * Single entry point for game audio: music calls go to MainThemeSoundService, ambient calls to
 * AmbientSoundService and effect calls to SfxService. It registers with IGameSpeedService when
 * built and passes each speed change to SfxService.SetPitch, so only effects follow game speed;
 * music and ambient are left as they are. Dispose must run to unregister, otherwise the
 * registration stays in place.
 */
using LORNEREX.Runtime.Gameplay.Services.BattleSpeed;
using LORNEREX.Runtime.Sounds;
using UnityEngine;

namespace LORNEREX.Runtime.Music.Services
{
    internal class SoundService : ISoundService, ISpeedChangable, System.IDisposable
    {
        private readonly MainThemeSoundService _mainThemeSoundService;
        private readonly AmbientSoundService _ambientSoundService;
        private readonly SfxService _sfxService;
        private readonly IGameSpeedService _gameSpeedService;
        
        public SoundService(
            MainThemeSoundService mainThemeSoundService, 
            AmbientSoundService ambientSoundService,
            SfxService sfxService,
            IGameSpeedService gameSpeedService)
        {
            _mainThemeSoundService = mainThemeSoundService;
            _ambientSoundService = ambientSoundService;
            _sfxService = sfxService;
            _gameSpeedService = gameSpeedService;
            // Registering in the constructor means speed changes reach this object from creation
            // on; Dispose undoes it.
            _gameSpeedService.Register(this);
        }

        public void Dispose()
        {
            _gameSpeedService?.UnRegister(this);
        }

        /// <summary>
        /// Switches with no fade; use the transition variant for a crossfade.
        /// </summary>
        public void PlayMainTheme(SoundsID mainThemeType)
        {
            _mainThemeSoundService.PlayMainTheme(mainThemeType);
        }

        /// <summary>
        /// The default crossfade lasts 1 second of unscaled time.
        /// </summary>
        public void PlayMainThemeWithTransition(SoundsID mainThemeType, float transitionTime = 1.0f)
        {
            _mainThemeSoundService.PlayMainThemeWithTransition(mainThemeType, transitionTime);
        }

        public void PlayAmbient(SoundsID ambientSoundType)
        {
            _ambientSoundService.PlayAmbient(ambientSoundType);
        }

        public void StopAmbient()
        {
            _ambientSoundService.StopAmbient();
        }
        
        /// <summary>
        /// The three overloads differ only in the location argument they pass through: none, a
        /// world position, or a target object.
        /// </summary>
        public void PlayShotSound(SoundsID id)
        {
            _sfxService.PlayShotSound(id);
        }

        public void PlayShotSound(SoundsID id, Vector3 position)
        {
            _sfxService.PlayShotSound(id, position);
        }

        public void PlayShotSound(SoundsID id, GameObject target)
        {
            _sfxService.PlayShotSound(id, target);
        }

        public bool TryPlayLooping(SoundsID id, out LoopingSfx element)
        {
            return _sfxService.TryPlayLooping(id, out element);
        }

        /// <summary>
        /// Forwards to the TryPlayLooping overload that takes the target object.
        /// </summary>
        public bool TryPlayLoopingAttachedToObject(SoundsID id, GameObject target, out LoopingSfx element)
        {
            return _sfxService.TryPlayLooping(id, target, out element);
        }
        
        public void StopLoopingAttachedToObject(SoundsID id, GameObject target)
        {
            _sfxService.StopLoopingAttachedToObject(id, target);
        }
        
        public void StopAllLoopingForObject(GameObject target)
        {
            _sfxService.StopAllLoopingForObject(target);
        }
        
        public void StopLooping(SoundsID id)
        {
            _sfxService.StopLooping(id);
        }
        
        public bool IsLoopingPlaying(SoundsID id, GameObject target)
        {
            return _sfxService.IsLoopingPlaying(id, target);
        }
        
        public bool IsLoopingPlaying(SoundsID id)
        {
            return _sfxService.IsLoopingPlaying(id);
        }

        public void ResetAllSfx()
        {
            _sfxService.ResetAllSfx();
        }

        /// <summary>
        /// Called by IGameSpeedService with the new speed, which goes unchanged to SfxService as
        /// the pitch value.
        /// </summary>
        public void SetSpeed(float speed)
        {
            _sfxService.SetPitch(speed);
        }
    }
}
