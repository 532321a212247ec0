using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using Sirenix.OdinInspector;
using UnityEngine;

namespace LORNEREX.Runtime.Music.Services
{
    public interface ISoundService
    {
        /// <summary>
        /// Начинает играть основную тему, при новом вводе в сцену
        /// </summary>
        void PlayMainTheme(SoundsID mainThemeType);

        /// <summary>
        /// Начинает играть основную тему с плавным переходом громкости
        /// </summary>
        void PlayMainThemeWithTransition(SoundsID mainThemeType, float transitionTime = 1f);

        /// <summary>
        /// Начинает играть амбиент под основную тему
        /// </summary>
        void PlayAmbient(SoundsID ambientSoundType);

        /// <summary>
        /// Останавливает воспроизведение текущего фона
        /// </summary>
        void StopAmbient();

        /// <summary>
        /// Проигрывает звук выстрела
        /// </summary>
        void PlayShotSound(SoundsID id);

        /// <summary>
        /// Plays the sound at a point in the world.
        /// </summary>
        void PlayShotSound(SoundsID id, Vector3 position);

        /// <summary>
        /// Plays the sound at the target object.
        /// </summary>
        void PlayShotSound(SoundsID id, GameObject target);

        /// <summary>
        /// Returns false when the sound does not start; element is only valid when the result is
        /// true.
        /// </summary>
        bool TryPlayLooping(SoundsID id, out LoopingSfx element);

        bool TryPlayLoopingAttachedToObject(SoundsID id, GameObject target, out LoopingSfx element);

        /// <summary>
        /// Stops the looping sound on the target that was started by
        /// TryPlayLoopingAttachedToObject.
        /// </summary>
        void StopLoopingAttachedToObject(SoundsID id, GameObject target);

        /// <summary>
        /// Stops every looping sound attached to the target, for example before the target is
        /// destroyed.
        /// </summary>
        void StopAllLoopingForObject(GameObject target);
        
        void StopLooping(SoundsID id);

        bool IsLoopingPlaying(SoundsID id, GameObject target);
        bool IsLoopingPlaying(SoundsID id);
        /// <summary>
        /// Stops all sound effects.
        /// </summary>
        void ResetAllSfx();
    }
}
