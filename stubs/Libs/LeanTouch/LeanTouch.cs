// Stand-in for Lean Touch (Lean.Touch): LeanTouch's finger list and events, driven by stand-in simulation methods. Not the real library.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Touch
{
    /// <summary>
    /// There is no touch screen here: tests (or a driver) call SimulateFingerDown/Move/Up, which stage a change, and
    /// UpdateFingers, which plays one input frame as Lean Touch's own Update would: fingers lifted on the previous frame
    /// leave Fingers, staged changes apply, then OnFingerDown (new fingers), OnFingerUpdate (every finger),
    /// OnFingerUp (lifted fingers) and OnGesture (all fingers, if any) fire in that order.
    /// The Simulate* methods run UpdateFingers themselves unless update is false (to move several fingers in one frame).
    /// </summary>
    public class LeanTouch : MonoBehaviour
    {
        /// <summary>A finger released within this many seconds is a tap or swipe; one held longer is Old.</summary>
        public static float TapThreshold = 0.2f;
        /// <summary>Pixels a quick release must travel to count as a swipe.</summary>
        public static float SwipeThreshold = 50f;

        /// <summary>Fingers touching the screen, plus those lifted on the current frame (Up).</summary>
        public static List<LeanFinger> Fingers = new List<LeanFinger>();

        public static event Action<LeanFinger> OnFingerDown;
        public static event Action<LeanFinger> OnFingerUpdate;
        public static event Action<LeanFinger> OnFingerUp;
        public static event Action<List<LeanFinger>> OnGesture;

        private static readonly List<LeanFinger> PendingDown = new List<LeanFinger>();

        /// <summary>Stand-in: touch a finger down at a screen position. index &lt; 0 takes the lowest free index.</summary>
        public static LeanFinger SimulateFingerDown(Vector2 screenPosition, int index = -1, bool update = true)
        {
            if (index < 0)
            {
                index = 0;
                while (Find(index) != null)
                    index++;
            }
            else if (Find(index) is LeanFinger existing && existing.PendingSet)
            {
                throw new InvalidOperationException($"LeanTouch: finger {index} is already down");
            }

            var finger = new LeanFinger
            {
                Index = index,
                PendingSet = true,
                PendingScreenPosition = screenPosition,
                StartScreenPosition = screenPosition,
                LastScreenPosition = screenPosition,
                ScreenPosition = screenPosition,
            };
            PendingDown.Add(finger);
            if (update)
                UpdateFingers();
            return finger;
        }

        /// <summary>Stand-in: move a finger that is down to a screen position.</summary>
        public static void SimulateFingerMove(int index, Vector2 screenPosition, bool update = true)
        {
            Require(index).PendingScreenPosition = screenPosition;
            if (update)
                UpdateFingers();
        }

        /// <summary>Stand-in: lift a finger. It stays in Fingers (Up) for the frame it is lifted.</summary>
        public static void SimulateFingerUp(int index, bool update = true)
        {
            Require(index).PendingSet = false;
            if (update)
                UpdateFingers();
        }

        /// <summary>Stand-in: one input frame (see the class summary).</summary>
        public static void UpdateFingers()
        {
            Fingers.RemoveAll(f => !f.Set);

            foreach (LeanFinger finger in Fingers)
            {
                finger.LastSet = finger.Set;
                finger.LastScreenPosition = finger.ScreenPosition;
                finger.ScreenPosition = finger.PendingScreenPosition;
                finger.Set = finger.PendingSet;
            }

            foreach (LeanFinger finger in PendingDown)
            {
                finger.StartTime = Time.unscaledTime;
                finger.Set = finger.PendingSet;
                finger.LastSet = false;
                finger.ScreenPosition = finger.PendingScreenPosition;
                Fingers.Add(finger);
            }
            PendingDown.Clear();

            foreach (LeanFinger finger in Fingers)
            {
                finger.Age = Time.unscaledTime - finger.StartTime;
                bool quickRelease = finger.Up && !finger.Old;
                bool travelled = finger.SwipeScreenDelta.magnitude >= SwipeThreshold;
                finger.Swipe = quickRelease && travelled;
                finger.Tap = quickRelease && !travelled;
            }

            var frame = new List<LeanFinger>(Fingers);
            foreach (LeanFinger finger in frame)
                if (finger.Down)
                    OnFingerDown?.Invoke(finger);
            foreach (LeanFinger finger in frame)
                OnFingerUpdate?.Invoke(finger);
            foreach (LeanFinger finger in frame)
                if (finger.Up)
                    OnFingerUp?.Invoke(finger);
            if (frame.Count > 0)
                OnGesture?.Invoke(frame);
        }

        /// <summary>Stand-in: forget every finger (tests).</summary>
        public static void ClearFingers()
        {
            Fingers.Clear();
            PendingDown.Clear();
        }

        private static LeanFinger Find(int index)
        {
            foreach (LeanFinger f in PendingDown)
                if (f.Index == index)
                    return f;
            foreach (LeanFinger f in Fingers)
                if (f.Index == index && f.PendingSet)
                    return f;
            return null;
        }

        private static LeanFinger Require(int index)
        {
            return Find(index) ?? throw new InvalidOperationException($"LeanTouch: finger {index} is not down");
        }
    }
}
