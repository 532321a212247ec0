// Stand-in for Cysharp UniTask: static factories (FromResult, Delay, NextFrame, Yield, WaitUntil, WhenAll ...) driven by the stand-in player loop. Not the real library.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    /// <summary>Accepted for signature compatibility; every player-loop continuation resumes from EngineLoop.Updated.</summary>
    public enum PlayerLoopTiming
    {
        Initialization, LastInitialization, EarlyUpdate, LastEarlyUpdate, FixedUpdate, LastFixedUpdate,
        PreUpdate, LastPreUpdate, Update, LastUpdate, PreLateUpdate, LastPreLateUpdate, PostLateUpdate, LastPostLateUpdate,
    }

    /// <summary>DeltaTime: Time.time (scaled); UnscaledDeltaTime: Time.unscaledTime; Realtime: Time.realtimeSinceStartup.</summary>
    public enum DelayType { DeltaTime, UnscaledDeltaTime, Realtime }

    public readonly partial struct UniTask
    {
        public static UniTask CompletedTask => default;
        public static UniTask<T> FromResult<T>(T value) => new UniTask<T>(value);
        public static UniTask FromException(Exception exception) => new UniTask(Task.FromException(exception));
        public static UniTask<T> FromException<T>(Exception exception) => new UniTask<T>(Task.FromException<T>(exception));
        public static UniTask FromCanceled(CancellationToken cancellationToken = default) => new UniTask(Task.FromCanceled(Canceled(cancellationToken)));
        public static UniTask<T> FromCanceled<T>(CancellationToken cancellationToken = default) => new UniTask<T>(Task.FromCanceled<T>(Canceled(cancellationToken)));

        private static CancellationToken Canceled(CancellationToken token) => token.IsCancellationRequested ? token : new CancellationToken(true);

        /// <summary>
        /// Completes when <paramref name="step"/> returns true, checked once per frame from EngineLoop.Updated; a
        /// cancelled token ends it with OperationCanceledException at the next check. Continuations run inside the frame.
        /// </summary>
        internal static UniTask<T> OnPlayerLoop<T>(Func<(bool done, T value)> step, CancellationToken token, Action onCancel = null)
        {
            if (token.IsCancellationRequested) { onCancel?.Invoke(); return FromCanceled<T>(token); }
            var source = new TaskCompletionSource<T>();
            UniTaskLoop.Register(() =>
            {
                if (token.IsCancellationRequested)
                {
                    onCancel?.Invoke();
                    source.TrySetCanceled(token);
                    return true;
                }
                (bool done, T value) r;
                try { r = step(); }
                catch (Exception e) { source.TrySetException(e); return true; }
                if (r.done) source.TrySetResult(r.value);
                return r.done;
            });
            return new UniTask<T>(source.Task);
        }

        private static UniTask OnPlayerLoop(Func<bool> step, CancellationToken token)
            => OnPlayerLoop(() => (step(), true), token).AsUniTask();

        /// <summary>Resumes at the next EngineLoop.Updated (the current frame's if that has not run yet).</summary>
        public static UniTask Yield(PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
            => OnPlayerLoop(() => true, cancellationToken);

        public static UniTask Yield(CancellationToken cancellationToken) => Yield(PlayerLoopTiming.Update, cancellationToken);

        /// <summary>Resumes at the Updated of a later frame than the current one.</summary>
        public static UniTask NextFrame(PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            int frame = EngineLoop.FrameCount;
            return OnPlayerLoop(() => EngineLoop.FrameCount > frame, cancellationToken);
        }

        public static UniTask NextFrame(CancellationToken cancellationToken) => NextFrame(PlayerLoopTiming.Update, cancellationToken);

        public static UniTask DelayFrame(int delayFrameCount, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            // A negative count is clamped to zero here, so the task ends at the next Updated
            // check. Real UniTask throws ArgumentOutOfRangeException for a negative
            // delayFrameCount.
            int target = EngineLoop.FrameCount + Math.Max(0, delayFrameCount);
            return OnPlayerLoop(() => EngineLoop.FrameCount >= target, cancellationToken);
        }

        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false)
            => Delay(TimeSpan.FromMilliseconds(millisecondsDelay), ignoreTimeScale ? DelayType.UnscaledDeltaTime : DelayType.DeltaTime, delayTiming, cancellationToken, cancelImmediately);

        public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false)
            => Delay(delayTimeSpan, ignoreTimeScale ? DelayType.UnscaledDeltaTime : DelayType.DeltaTime, delayTiming, cancellationToken, cancelImmediately);

        public static UniTask Delay(int millisecondsDelay, DelayType delayType, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false)
            => Delay(TimeSpan.FromMilliseconds(millisecondsDelay), delayType, delayTiming, cancellationToken, cancelImmediately);

        /// <summary>Elapsed time is read from the stand-in clock (Time.*) at each frame's Updated.</summary>
        public static UniTask Delay(TimeSpan delayTimeSpan, DelayType delayType, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            if (delayTimeSpan < TimeSpan.Zero) throw new ArgumentOutOfRangeException(nameof(delayTimeSpan), "Delay does not allow minus delayTimeSpan.");
            Func<float> clock = delayType switch
            {
                DelayType.Realtime => () => Time.realtimeSinceStartup,
                DelayType.UnscaledDeltaTime => () => Time.unscaledTime,
                _ => () => Time.time,
            };
            float start = clock(), seconds = (float)delayTimeSpan.TotalSeconds;
            // cancelImmediately is ignored, so a cancelled token is only noticed at the next
            // Updated check. Real UniTask with cancelImmediately true ends the task as soon as the
            // token is cancelled. Example: 500 ms on DeltaTime with Time.time at 2.0 ends at the
            // first Updated where Time.time is at least 2.5.
            return OnPlayerLoop(() => clock() - start >= seconds, cancellationToken);
        }

        /// <summary>
        /// As in Delay, cancelImmediately is ignored, and cancellation is seen only at a frame
        /// check.
        /// </summary>
        public static UniTask WaitUntil(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false)
            => predicate() ? CompletedTask : OnPlayerLoop(predicate, cancellationToken);

        public static UniTask WaitWhile(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false)
            => !predicate() ? CompletedTask : OnPlayerLoop(() => !predicate(), cancellationToken);

        /// <summary>Every task is started already; the result fails with the first failure once all have ended.</summary>
        public static UniTask WhenAll(params UniTask[] tasks) => WhenAll((IEnumerable<UniTask>)tasks);

        public static UniTask WhenAll(IEnumerable<UniTask> tasks)
        {
            var pending = tasks.Where(t => t.task != null).Select(t => t.task).ToArray();
            return pending.Length == 0 ? CompletedTask : new UniTask(Task.WhenAll(pending));
        }

        public static UniTask<T[]> WhenAll<T>(params UniTask<T>[] tasks) => WhenAll((IEnumerable<UniTask<T>>)tasks);

        public static UniTask<T[]> WhenAll<T>(IEnumerable<UniTask<T>> tasks)
            => new UniTask<T[]>(Task.WhenAll(tasks.Select(t => t.AsTask())));
    }

    public static class UniTaskExtensions
    {
        /// <summary>A System Task as a UniTask whose awaiters resume on the player loop (counted as in-flight I/O).</summary>
        public static UniTask AsUniTask(this Task task, bool useCurrentSynchronizationContext = true)
            => new UniTask(task.IsCompleted ? task : Marshal(task, t => { t.GetAwaiter().GetResult(); return true; }));

        /// <summary>
        /// useCurrentSynchronizationContext is ignored. An unfinished task always resumes its
        /// awaiters through UniTaskLoop.Post at a later Updated, while real UniTask resumes on the
        /// current SynchronizationContext when the flag is true.
        /// </summary>
        public static UniTask<T> AsUniTask<T>(this Task<T> task, bool useCurrentSynchronizationContext = true)
            => new UniTask<T>(task.IsCompleted ? task : Marshal(task, t => ((Task<T>)t).GetAwaiter().GetResult()));

        public static UniTask ToUniTask(this Task task, bool useCurrentSynchronizationContext = true) => AsUniTask(task);
        public static UniTask<T> ToUniTask<T>(this Task<T> task, bool useCurrentSynchronizationContext = true) => AsUniTask(task);

        private static Task<T> Marshal<T>(Task task, Func<Task, T> read)
        {
            var source = new TaskCompletionSource<T>();
            UniTaskLoop.BeginIO();
            task.ConfigureAwait(false).GetAwaiter().UnsafeOnCompleted(() =>
            {
                UniTaskLoop.Post(() =>
                {
                    try { source.TrySetResult(read(task)); }
                    catch (OperationCanceledException e) { source.TrySetCanceled(e.CancellationToken); }
                    catch (Exception e) { source.TrySetException(e); }
                });
                UniTaskLoop.EndIO();
            });
            return source.Task;
        }
    }
}
