// Stand-in for Lean Touch (Lean.Touch): LeanFinger, one finger or mouse pointer. Not the real library.
using UnityEngine;

namespace Lean.Touch
{
    /// <summary>
    /// A finger as seen on the current frame of LeanTouch.UpdateFingers. Its state changes only there.
    /// </summary>
    public class LeanFinger
    {
        public int Index;
        /// <summary>True while the finger touches the screen (false on its Up frame).</summary>
        public bool Set;
        public bool LastSet;
        /// <summary>True on the frame the finger touched down.</summary>
        public bool Down => Set && !LastSet;
        /// <summary>True on the frame the finger was lifted.</summary>
        public bool Up => !Set && LastSet;
        public Vector2 StartScreenPosition;
        public Vector2 LastScreenPosition;
        public Vector2 ScreenPosition;
        /// <summary>Movement since the previous frame.</summary>
        public Vector2 ScreenDelta => ScreenPosition - LastScreenPosition;
        /// <summary>Movement since the finger touched down.</summary>
        public Vector2 SwipeScreenDelta => ScreenPosition - StartScreenPosition;
        /// <summary>Unscaled time (Time.unscaledTime) at touch-down.</summary>
        public float StartTime;
        /// <summary>Seconds since touch-down, as of the last update.</summary>
        public float Age;
        /// <summary>Held longer than LeanTouch.TapThreshold.</summary>
        public bool Old => Age >= LeanTouch.TapThreshold;
        /// <summary>On the Up frame: a quick release that travelled at least LeanTouch.SwipeThreshold pixels.</summary>
        public bool Swipe;
        /// <summary>On the Up frame: a quick release that stayed within LeanTouch.SwipeThreshold pixels.</summary>
        public bool Tap;

        // Stand-in: the state the next LeanTouch.UpdateFingers applies.
        internal Vector2 PendingScreenPosition;
        internal bool PendingSet;
    }
}
