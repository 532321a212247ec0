/*
 * Exposes the Zenject-injected sound service so dropdown components reach it through a serialized
 * reference.
 */
using LORNEREX.Runtime.Music.Services;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public sealed class DropdownSoundServiceProvider : MonoBehaviour
    {
        [field: Inject]
        public ISoundService SoundService { get; private set; }
    }
}
