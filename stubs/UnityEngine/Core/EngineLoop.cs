// Stand-in for UnityEngine: the player loop (EngineLoop, stand-in only) and Time. Not the real library.
using System;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        internal static float s_Time, s_Delta, s_Unscaled, s_UnscaledDelta, s_FixedTime, s_FixedUnscaled, s_LevelLoad;
        internal static int s_Frame;
        internal static bool s_InFixed;
        static float s_TimeScale = 1f, s_FixedDelta = 0.02f;

        public static float time => s_InFixed ? s_FixedTime : s_Time;
        public static double timeAsDouble => time;
        public static float deltaTime => s_InFixed ? s_FixedDelta : s_Delta;
        /// <summary>
        /// Returns the raw deltaTime here; Unity returns a value smoothed over recent frames.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float unscaledTime => s_InFixed ? s_FixedUnscaled : s_Unscaled;
        public static double unscaledTimeAsDouble => unscaledTime;
        public static float unscaledDeltaTime => s_InFixed ? s_FixedDelta : s_UnscaledDelta;
        public static float fixedTime => s_FixedTime;
        public static float fixedUnscaledTime => s_FixedUnscaled;
        public static float fixedUnscaledDeltaTime => s_FixedDelta;
        public static float fixedDeltaTime { get => s_FixedDelta; set => s_FixedDelta = Math.Max(0.0001f, value); }
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        // Simulated: advances by EngineLoop.FrameStep per frame, independent of the wall clock.
        public static float realtimeSinceStartup => s_Unscaled;
        public static double realtimeSinceStartupAsDouble => s_Unscaled;
        public static float timeScale
        {
            get => s_TimeScale;
            set { if (value < 0f) { Debug.LogError("Time.timeScale can't be negative"); return; } s_TimeScale = value; }
        }
        public static int frameCount => s_Frame;
        public static float timeSinceLevelLoad => s_Time - s_LevelLoad;
        public static bool inFixedTimeStep => s_InFixed;
        /// <summary>
        /// Stored but never read, so frames still advance by EngineLoop.FrameStep; in Unity a
        /// non-zero value makes game time advance by 1/captureFramerate each frame.
        /// </summary>
        public static int captureFramerate { get; set; }

        internal static void Reset()
        {
            s_Time = s_Delta = s_Unscaled = s_UnscaledDelta = s_FixedTime = s_FixedUnscaled = s_LevelLoad = 0f;
            s_Frame = 0; s_InFixed = false; s_TimeScale = 1f; s_FixedDelta = 0.02f;
        }
    }

    // Stand-in only: plays Unity's player loop. Frame order: Time -> pending scene operations -> fixed steps (Start, FixedUpdate,
    // WaitForFixedUpdate, FixedUpdated) -> Start -> Update -> Invoke timers -> coroutines -> Updated -> LateUpdate -> LateUpdated
    // -> OnGUI -> WaitForEndOfFrame -> deferred Destroy.
    public static class EngineLoop
    {
        public const float FrameStep = 1f / 60f;
        public static int FrameCount => Time.s_Frame;
        public static event Action FixedUpdated;
        public static event Action Updated;
        public static event Action LateUpdated;
        public static bool InFrame { get; private set; }

        public static void RunFrame()
        {
            if (InFrame) throw new InvalidOperationException("EngineLoop.RunFrame is not re-entrant");
            InFrame = true;
            try
            {
                Time.s_Frame++;
                // Every frame lasts exactly FrameStep, so deltaTime is FrameStep times timeScale
                // unless maximumDeltaTime is smaller; Unity measures real elapsed time instead.
                Time.s_UnscaledDelta = FrameStep;
                Time.s_Unscaled += FrameStep;
                Time.s_Delta = Math.Min(FrameStep, Time.maximumDeltaTime) * Time.timeScale;
                Time.s_Time += Time.s_Delta;

                // Objects created last frame start before a pending scene load can unload them, as in Unity.
                RunStarts();
                SceneManagement.SceneManager.ProcessPending();

                int steps = 0;
                while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1e-6f && steps++ < 50)
                {
                    Time.s_FixedTime += Time.fixedDeltaTime;
                    Time.s_FixedUnscaled += Time.fixedDeltaTime;
                    Time.s_InFixed = true;
                    try
                    {
                        RunStarts();
                        foreach (var c in Lifecycle.LoopSnapshot()) if (Ready(c)) Messages.Call(c, Messages.For(c.GetType()).FixedUpdate);
                        Coroutines.Step(Coroutines.Phase.Fixed);
                        Raise(FixedUpdated);
                    }
                    finally { Time.s_InFixed = false; }
                }
                if (Time.s_FixedTime < Time.s_Time - Time.fixedDeltaTime * 50) Time.s_FixedTime = Time.s_Time;

                RunStarts();
                foreach (var c in Lifecycle.LoopSnapshot()) if (Ready(c)) Messages.Call(c, Messages.For(c.GetType()).Update);
                Invoker.Step();
                Coroutines.Step(Coroutines.Phase.Update);
                Raise(Updated);
                foreach (var c in Lifecycle.LoopSnapshot()) if (Ready(c)) Messages.Call(c, Messages.For(c.GetType()).LateUpdate);
                Raise(LateUpdated);
                // OnGUI runs once per frame here; Unity calls it several times per frame, for
                // layout and repaint and once per input event.
                foreach (var c in Lifecycle.LoopSnapshot()) if (Ready(c)) Messages.Call(c, Messages.For(c.GetType()).OnGUI);
                Coroutines.Step(Coroutines.Phase.EndOfFrame);
                Lifecycle.FlushDestroyQueue();
            }
            finally { InFrame = false; }
        }

        static bool Live(Component c) => !c.m_Destroyed && (!(c is Behaviour b) || b.m_Enabled) && c.m_GameObject != null && c.m_GameObject.activeInHierarchy;
        static bool Ready(Component c) => c.m_Started && Live(c);
        static void RunStarts()
        {
            foreach (var c in Lifecycle.LoopSnapshot())
            {
                if (c.m_Started || !Live(c)) continue;
                c.m_Started = true;
                var r = Messages.Call(c, Messages.For(c.GetType()).Start);
                if (r is System.Collections.IEnumerator e && c is MonoBehaviour mb && mb.isActiveAndEnabled) mb.StartCoroutine(e);
            }
        }
        static void Raise(Action a)
        {
            if (a == null) return;
            foreach (Action h in a.GetInvocationList())
            {
                try { h(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        public static void RunFrames(int count) { for (int i = 0; i < count; i++) RunFrame(); }
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                RunFrame();
            }
            return condition();
        }

        // Stand-in: sends OnApplicationPause(bool) / OnApplicationFocus(bool) to every active component.
        public static void SendApplicationPause(bool paused) => Lifecycle.BroadcastApplicationMessage(m => m.OnApplicationPause, paused);
        public static void SendApplicationFocus(bool focus) => Lifecycle.BroadcastApplicationMessage(m => m.OnApplicationFocus, focus);

        // Tests: destroys every object (DontDestroyOnLoad ones too), unloads scenes, resets Time and clears the loop's hooks.
        // PlayerPrefs, registered scene builders and Debug.Logged stay.
        public static void Reset()
        {
            Lifecycle.ClearDestroyQueue();
            foreach (var go in GameObject.s_All.ToArray())
                if (!go.m_Destroyed && go.transform.parent == null) Lifecycle.DestroyNow(go);
            GameObject.s_All.Clear();
            Lifecycle.s_Loop.Clear();
            Coroutines.Clear();
            Invoker.Clear();
            StandIn.Placeholders.ClearCache();
            Resources.ClearCache();
            SceneManagement.SceneManager.Reset();
            Application.ResetStandIn();
            Time.Reset();
            FixedUpdated = null; Updated = null; LateUpdated = null;
            InFrame = false;
        }
    }
}
