/*
 * Holds what a tutorial panel shows and plays, plus the callback it runs when hidden.
 */
using System;
using UnityEngine;

namespace LORNEREX.Runtime.TutorialSystem
{
    public sealed class TutorialPanelOpenData
    {
        public string NarratorName;
        public Sprite NarratorIcon;
        public string Message;
        public AudioClip Audio;
        public Action OnFinished;
    }
}
