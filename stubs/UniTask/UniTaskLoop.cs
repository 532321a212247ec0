// Stand-in for Cysharp UniTask: the bridge to the stand-in player loop (per-frame waiters, main-thread queue). Not the real library.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    /// <summary>
    /// Stand-in-only: everything UniTask resumes is run from <see cref="EngineLoop.Updated"/> on the thread that runs
    /// the frames. Work finished on other threads (HTTP, awaited System Tasks) is queued with <see cref="Post"/> and run
    /// at the next Updated. While such work is in flight a frame waits up to one frame step of wall time for it, so a
    /// loop of RunFrame() paces itself like a real game instead of spinning through its frame budget in microseconds.
    /// </summary>
    public static class UniTaskLoop
    {
        private static readonly ConcurrentQueue<Action> Posted = new ConcurrentQueue<Action>();
        private static readonly AutoResetEvent Signal = new AutoResetEvent(false);
        private static readonly List<Func<bool>> Waiters = new List<Func<bool>>();
        private static int _inFlight;
        private static int _mainThreadId;
        private static int _lastFrame = -1;

        /// <summary>Operations running off the player loop (HTTP requests, awaited System Tasks).</summary>
        public static int PendingIO => Volatile.Read(ref _inFlight);

        /// <summary>Per-frame waiters (Delay, NextFrame, WaitUntil, request awaits) not finished yet.</summary>
        public static int PendingWaiters => Waiters.Count;

        public static bool IsMainThread => Environment.CurrentManagedThreadId == _mainThreadId;

        /// <summary>Queues an action to run on the player loop at the next Updated (safe from any thread).</summary>
        public static void Post(Action action)
        {
            Posted.Enqueue(action);
            Signal.Set();
        }

        /// <summary>Runs now when called on the player-loop thread, otherwise queues it.</summary>
        public static void RunOrPost(Action action)
        {
            if (IsMainThread) action();
            else Post(action);
        }

        internal static void BeginIO()
        {
            Hook();
            Interlocked.Increment(ref _inFlight);
        }

        internal static void EndIO() => Interlocked.Decrement(ref _inFlight);

        /// <summary>Registers a step called once per frame (from Updated) until it returns true.</summary>
        internal static void Register(Func<bool> step)
        {
            Hook();
            Waiters.Add(step);
        }

        /// <summary>
        /// (Re)subscribes to EngineLoop.Updated exactly once; EngineLoop.Reset clears event hooks, so this runs on every
        /// registration. A frame counter that went backwards means the loop was reset: stale waiters are dropped.
        /// </summary>
        private static void Hook()
        {
            if (_mainThreadId == 0) _mainThreadId = Environment.CurrentManagedThreadId;
            DropIfReset();
            EngineLoop.Updated -= Tick;
            EngineLoop.Updated += Tick;
        }

        private static void DropIfReset()
        {
            int frame = EngineLoop.FrameCount;
            if (frame < _lastFrame)
            {
                Waiters.Clear();
                while (Posted.TryDequeue(out _)) { }
            }
            _lastFrame = frame;
        }

        private static void Tick()
        {
            _mainThreadId = Environment.CurrentManagedThreadId;
            DropIfReset();
            if (Volatile.Read(ref _inFlight) > 0 && Posted.IsEmpty)
                Signal.WaitOne(TimeSpan.FromSeconds(EngineLoop.FrameStep));

            for (int n = Posted.Count; n > 0 && Posted.TryDequeue(out var action); n--)
            {
                try { action(); }
                catch (Exception e) { Debug.LogException(e); }
            }

            // Steps added while stepping are appended past `count` and first run next frame.
            int count = Waiters.Count, keep = 0;
            for (int i = 0; i < count; i++)
            {
                var step = Waiters[i];
                bool done;
                try { done = step(); }
                catch (Exception e) { Debug.LogException(e); done = true; }
                if (!done) Waiters[keep++] = step;
            }
            Waiters.RemoveRange(keep, count - keep);
        }

        internal static void LogUnobserved(Exception e)
        {
            if (e is OperationCanceledException) return; // like UniTask: cancellation of a forgotten task is not an error
            Debug.LogException(e);
        }
    }
}
