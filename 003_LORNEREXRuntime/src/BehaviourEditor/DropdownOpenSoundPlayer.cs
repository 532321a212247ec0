/*
 * Plays one sound when a dropdown list opens and another when it is destroyed; SoundsID.None turns
 * either off.
 */
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using UnityEngine;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public sealed class DropdownOpenSoundPlayer : MonoBehaviour
    {
        [SerializeField] private SoundsID _openSound;
        [SerializeField] private SoundsID _closeSound;
        
        [SerializeField]
        private DropdownSoundServiceProvider _soundServiceProvider;

        private void Start()
        {
            // Unity's Dropdown names the list it instantiates "Dropdown List", so only that copy
            // plays the open sound. The close sound has no such check.
            if (this.name != "Dropdown List")
                return;

            if (_openSound != SoundsID.None)
                _soundServiceProvider.SoundService.PlayShotSound(_openSound);
        }


        private void OnDestroy()
        {
            if (_closeSound != SoundsID.None)
                _soundServiceProvider.SoundService.PlayShotSound(_closeSound);
        }
    }
}
