/*
 * Keeps its object alive across scene loads; SoundElementFactory parents spawned elements under
 * it.
 */
using UnityEngine;

namespace LORNEREX.Runtime.Music.Elements
{
    public class SoundsContainer : MonoBehaviour
    {
        private void Awake()
        {
            DontDestroyOnLoad(this);
        }
    }
}
