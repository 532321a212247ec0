/*
 * Plays one-shot and looping sounds looked up by SoundsID in the sounds provider, creating them
 * through SfxFactory. A one-shot with a call-frequency limit is dropped if it is called again
 * before its interval has passed since the last accepted call; unlimited ones play on every call.
 * Looping sounds are tracked per owner instance id so they can be queried and stopped by id or by
 * owner. The owner is the target object, or the looping pool container when no target is given. A
 * global pitch is applied to new sounds and pushed to all active ones when it changes, but only
 * where the clip allows pitch changes.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Music.Providers;
using BRAMENEX.LogService;
using JetBrains.Annotations;
using UnityEngine;

namespace LORNEREX.Runtime.Sounds
{
    internal class SfxService
    {
        private const float DefaultPitch = 1f;
    
        private readonly SfxFactory _sfxFactory;
        private readonly ISoundsProvider _soundsProvider;
        /// <summary>
        /// Time.time of the last accepted call, kept only for frequency-limited sounds.
        /// </summary>
        private readonly Dictionary<SoundsID, float> _lastCallSoundTimeContainer = new Dictionary<SoundsID, float>(10);
        /// <summary>
        /// Maps an owner's GetInstanceID to the looping sounds registered for it.
        /// </summary>
        private readonly Dictionary<int, HashSet<LoopingSfx>> _gameObjectLoopingSfxs = new Dictionary<int, HashSet<LoopingSfx>>(5);

        /// <summary>
        /// Starts at DefaultPitch and is changed only by SetPitch.
        /// </summary>
        private float _currentPitch;
        
        public SfxService(SfxFactory sfxFactory, ISoundsProvider soundsProvider)
        {
            _sfxFactory = sfxFactory;
            _soundsProvider = soundsProvider;
            _currentPitch = DefaultPitch;
        }

        /// <summary>
        /// Ids unknown to the provider are ignored silently.
        /// </summary>
        public void PlayShotSound(SoundsID id)
        {
            if (!_soundsProvider.TryGet(id, out var audioClipContainer))
            {
                return;
            }

            // A limited sound plays if it has never been called, or if its interval has passed;
            // only then is the call time recorded.
            if (audioClipContainer.IsHaveLimitCallFrequency && IsCanCallLimitedByFrequencySound(id, audioClipContainer.LimitCallFrequency))
            {
                PlayShotSound(id, audioClipContainer);
                SaveLastSoundCallTime(id, Time.time);
                
                return;
            }
            
            // Only unlimited sounds pass here. A limited sound that came too early falls through
            // and is dropped without updating its time.
            if (!audioClipContainer.IsHaveLimitCallFrequency)
            {
                PlayShotSound(id, audioClipContainer);
                return;
            }
        }
        
        /// <summary>
        /// Same frequency rules as the 2D overload, but the sound is placed at a world position.
        /// </summary>
        public void PlayShotSound(SoundsID id, Vector3 position)
        {
            if (!_soundsProvider.TryGet(id, out var audioClipContainer))
            {
                return;
            }

            if (audioClipContainer.IsHaveLimitCallFrequency && IsCanCallLimitedByFrequencySound(id, audioClipContainer.LimitCallFrequency))
            {
                PlayShotSound(id, audioClipContainer, position);
                SaveLastSoundCallTime(id, Time.time);

                return;
            }
            
            if (!audioClipContainer.IsHaveLimitCallFrequency)
            {
                PlayShotSound(id, audioClipContainer, position);
                return;
            }
        }
        
        /// <summary>
        /// Same frequency rules, with the sound following the target until it ends or the target is
        /// destroyed.
        /// </summary>
        public void PlayShotSound(SoundsID id, GameObject target)
        {
            if (!_soundsProvider.TryGet(id, out var audioClipContainer))
            {
                return;
            }

            if (audioClipContainer.IsHaveLimitCallFrequency && IsCanCallLimitedByFrequencySound(id, audioClipContainer.LimitCallFrequency))
            {
                PlayShotSound(id, audioClipContainer, target);
                SaveLastSoundCallTime(id, Time.time);
                
                return;
            }
            
            if (!audioClipContainer.IsHaveLimitCallFrequency)
            {
                PlayShotSound(id, audioClipContainer, target);
                return;
            }
        }

        /// <summary>
        /// Starts a 2D loop registered under the looping container's id. It returns false with
        /// element null when the id is unknown. Each call creates a new loop even if one with this
        /// id is already playing.
        /// </summary>
        [CanBeNull]
        public bool TryPlayLooping(SoundsID id, out LoopingSfx element)
        {
            element = null;

            if (!_soundsProvider.TryGet(id, out var audioClipContainer))
            {
                return false;
            }

            element = _sfxFactory.CreateLoopingSfx(id, audioClipContainer);

            // Without this, the loop keeps the pitch of 1 that Init set.
            if (audioClipContainer.IsCanChangePitch)
            {
                element.SetPitch(_currentPitch);
            }

            // Registered before Play so that StopLooping and IsLoopingPlaying can find it.
            SaveLoopingSfxForObjet(element, _sfxFactory.LoopingSfxParentInstanceID);
            element.Play();

            return true;
        }
        
        /// <summary>
        /// target must be a live object, because creating the sound reads target.transform. The
        /// loop is keyed by the target's id, so the per-object stop and query methods reach it.
        /// </summary>
        public bool TryPlayLooping(SoundsID id, GameObject target, out LoopingSfx element)
        {
            element = null;

            if (!_soundsProvider.TryGet(id, out var audioClipContainer))
            {
                return false;
            }

            element = _sfxFactory.CreateLoopingSfx(id, audioClipContainer, target);
            
            if (audioClipContainer.IsCanChangePitch)
            {
                element.SetPitch(_currentPitch);
            }

            SaveLoopingSfxForObjet(element, target.GetInstanceID());
            element.Play();
            return true;
        }

        /// <summary>
        /// Stops and unregisters one loop with this id on the target. If the owner has loops but
        /// none with this id, nothing happens and nothing is logged. A null target or an owner with
        /// no registered loops only logs a warning.
        /// </summary>
        public void StopLoopingAttachedToObject(SoundsID id, GameObject target)
        {
            if (target == null)
            {
                LogService.Log<SfxService>("Can not stop looping sfx for gameObject == null", LogLevel.Warn);
                return;
            }

            int instanceID = target.GetInstanceID();
            
            if (_gameObjectLoopingSfxs.ContainsKey(instanceID))
            {
                LoopingSfx loopingSfx = GetLoopingsFromObject(id, instanceID);

                if (loopingSfx != null)
                {
                    loopingSfx.Stop();
                    _gameObjectLoopingSfxs[instanceID].Remove(loopingSfx);

                    // An emptied set is removed so that the key exists only while the owner has
                    // loops; this makes the warning branch meaningful.
                    if (_gameObjectLoopingSfxs[instanceID].Count == 0)
                    {
                        _gameObjectLoopingSfxs.Remove(instanceID);
                    }
                }
            }
            else
            {
                LogService
                    .Log<SfxService>(
                        $"Try stop looping sfx with id {id} and object {target.name} with instance id {instanceID}." +
                        " But can not find key in dictionary", LogLevel.Warn
                    );
            }
        }

        /// <summary>
        /// Stopping each loop also returns it to its pool.
        /// </summary>
        public void StopAllLoopingForObject(GameObject target)
        {
            if (target == null)
            {
                LogService.Log<SfxService>("Can not stop looping sfx for gameObject == null", LogLevel.Warn);
                return;
            }

            int instanceID = target.GetInstanceID();

            if (_gameObjectLoopingSfxs.ContainsKey(instanceID))
            {
                foreach (LoopingSfx loopingSfx in _gameObjectLoopingSfxs[instanceID])
                {
                    loopingSfx.Stop();
                }

                // The key is removed after the foreach, because changing the set during
                // enumeration would throw.
                _gameObjectLoopingSfxs.Remove(instanceID);
            }
            else
            {
                LogService
                    .Log<SfxService>(
                        $"Try stop all looping sfx for object {target.name} with instance id {instanceID}." +
                        " But can not find key in dictionary", LogLevel.Warn
                    );
            }
        }

        /// <summary>
        /// Works like StopLoopingAttachedToObject for the container key. Here an emptied set stays
        /// in the dictionary, so a later call with no loops left finds the key and does nothing
        /// instead of warning.
        /// </summary>
        public void StopLooping(SoundsID id)
        {
            int sfxParentInstanceID = _sfxFactory.LoopingSfxParentInstanceID;
            
            if (_gameObjectLoopingSfxs.ContainsKey(sfxParentInstanceID))
            {
                LoopingSfx loopingSfx = GetLoopingsFromObject(id, sfxParentInstanceID);
                
                if (loopingSfx != null)
                {
                    loopingSfx.Stop();
                    _gameObjectLoopingSfxs[sfxParentInstanceID].Remove(loopingSfx);
                }
            }
            else
            {
                LogService
                    .Log<SfxService>(
                        $"Try stop looping sfx with id {id} under common parent {sfxParentInstanceID}." +
                        " But can not find key in dictionary", LogLevel.Warn
                    );
            }
        }

        /// <summary>
        /// Checks IsPlaying as well as registration. BaseSfx can stop itself when its target is
        /// destroyed while still staying in the set.
        /// </summary>
        public bool IsLoopingPlaying(SoundsID id)
        {
            return IsLoopingPlaying(id, _sfxFactory.LoopingSfxParentInstanceID);
        }

        public bool IsLoopingPlaying(SoundsID id, GameObject target)
        {
            return IsLoopingPlaying(id, target.gameObject.GetInstanceID());
        }

        /// <summary>
        /// Pools and registrations are cleared together so no set keeps references to recycled
        /// elements.
        /// </summary>
        public void ResetAllSfx()
        {
            _sfxFactory.ClearSfx();
            _gameObjectLoopingSfxs.Clear();
        }

        /// <summary>
        /// For example, after SetPitch(1.2), active sounds whose clip allows pitch changes play at
        /// 1.2 and the rest are set back to 1. Sounds created later pick up _currentPitch when they
        /// start.
        /// </summary>
        public void SetPitch(float pitch)
        {
            _currentPitch = pitch;
            
            for (var index = 0; index < _sfxFactory.StandardSfxList.Count; index++)
            {
                _sfxFactory.StandardSfxList[index].SetPitch(_sfxFactory.StandardSfxList[index].IsCanChangePitch ? _currentPitch : DefaultPitch);
            }

            for (var index = 0; index < _sfxFactory.LoopingSfxList.Count; index++)
            {
                _sfxFactory.LoopingSfxList[index].SetPitch(_sfxFactory.LoopingSfxList[index].IsCanChangePitch ? _currentPitch : DefaultPitch);
            }
        }

        /// <summary>
        /// Shared by the public overloads once the frequency check has passed. The pitch is set
        /// before Play so the sound starts at the right pitch.
        /// </summary>
        private void PlayShotSound(SoundsID id, AudioClipContainer clipContainer)
        {
            StandardSfx sfx = _sfxFactory.CreateStandardSfx(id, clipContainer);
            sfx.SetPitch(clipContainer.IsCanChangePitch ? _currentPitch : DefaultPitch);
            sfx.Play();
        }

        private void PlayShotSound(SoundsID id, AudioClipContainer clipContainer, Vector3 position)
        {
            StandardSfx sfx = _sfxFactory.CreateStandardSfx(id, clipContainer, position);
            sfx.SetPitch(clipContainer.IsCanChangePitch ? _currentPitch : DefaultPitch);
            sfx.Play();
        }

        private void PlayShotSound(SoundsID id, AudioClipContainer clipContainer, GameObject target)
        {
            StandardSfx sfx = _sfxFactory.CreateStandardSfx(id, clipContainer, target);
            sfx.SetPitch(clipContainer.IsCanChangePitch ? _currentPitch : DefaultPitch);
            sfx.Play();
        }

        /// <summary>
        /// Adds on the first call and overwrites afterwards; either way the stored time is the
        /// latest accepted call.
        /// </summary>
        private void SaveLastSoundCallTime(SoundsID id, float time)
        {
            if (IsSoundNeverCalled(id))
            {
                _lastCallSoundTimeContainer.Add(id, time);
                return;
            }
            
            _lastCallSoundTimeContainer[id] = time;
        }

        /// <summary>
        /// The set is created on first use. A HashSet ignores the same element added twice.
        /// </summary>
        private void SaveLoopingSfxForObjet(LoopingSfx sfx, int instanceId)
        {
            if (!_gameObjectLoopingSfxs.ContainsKey(instanceId))
            {
                _gameObjectLoopingSfxs.Add(instanceId, new HashSet<LoopingSfx>(2));
            }
            
            _gameObjectLoopingSfxs[instanceId].Add(sfx);
        }

        private bool IsCanCallLimitedByFrequencySound(SoundsID id, float frequency)
        {
            return IsSoundNeverCalled(id) || IsTimeLeftForSound(id, frequency);
        }

        private bool IsSoundNeverCalled(SoundsID id)
        {
            return !_lastCallSoundTimeContainer.ContainsKey(id);
        }

        /// <summary>
        /// Despite its name, frequency is the minimum interval in seconds between accepted calls.
        /// With a limit of 0.5 and the last call at 10.0, a call at 10.3 fails because 10.5 &gt;
        /// 10.3, while a call at 10.6 passes.
        /// </summary>
        private bool IsTimeLeftForSound(SoundsID id, float frequency)
        {
            return _lastCallSoundTimeContainer.ContainsKey(id) && _lastCallSoundTimeContainer[id] + frequency <= Time.time;
        }

        private bool IsLoopingPlaying(SoundsID id, int instanceId)
        {
            if (!_gameObjectLoopingSfxs.ContainsKey(instanceId))
            {
                return false;
            }

            foreach (LoopingSfx sfx in _gameObjectLoopingSfxs[instanceId])
            {
                if (sfx.Id == id && sfx.IsPlaying)
                {
                    return true;
                }
            }
            
            return false;
        }

        /// <summary>
        /// Returns the first loop with this id in the set's enumeration order, or null. When
        /// several loops share the id, which one is found is not defined. The caller must make sure
        /// the key exists, because the indexer throws otherwise.
        /// </summary>
        private LoopingSfx GetLoopingsFromObject(SoundsID id, int instanceId)
        {
            LoopingSfx loopingSfx = null;
            
            foreach (LoopingSfx sfx in _gameObjectLoopingSfxs[instanceId])
            {
                if (sfx.Id == id)
                {
                    loopingSfx = sfx;
                    break;
                }
            }

            return loopingSfx;
        }
    }
}
