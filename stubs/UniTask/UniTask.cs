// Stand-in for Cysharp UniTask: the UniTask, UniTask<T> and UniTaskVoid structs and their awaiters, over System Tasks. Not the real library.
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Cysharp.Threading.Tasks
{
    public enum UniTaskStatus { Pending, Succeeded, Faulted, Canceled }

    /// <summary>Marks awaiters whose continuations already come back on the player loop (the builders need no marshalling).</summary>
    internal interface IPlayerLoopAwaiter { }

    internal static class TaskStatusHelper
    {
        public static UniTaskStatus ToStatus(Task task)
        {
            if (task == null) return UniTaskStatus.Succeeded;
            if (task.IsCanceled) return UniTaskStatus.Canceled;
            if (task.IsFaulted) return UniTaskStatus.Faulted;
            return task.IsCompleted ? UniTaskStatus.Succeeded : UniTaskStatus.Pending;
        }

        /// <summary>Calls the continuation when the task ends, on the player loop (inline when it ends there).</summary>
        public static void OnCompleted(Task task, Action continuation)
        {
            task.ConfigureAwait(false).GetAwaiter().UnsafeOnCompleted(() => UniTaskLoop.RunOrPost(continuation));
        }

        public static void Forget(Task task)
        {
            if (task == null) return;
            if (task.IsCompleted) { if (task.IsFaulted) UniTaskLoop.LogUnobserved(task.Exception.InnerException); return; }
            OnCompleted(task, () => { if (task.IsFaulted) UniTaskLoop.LogUnobserved(task.Exception.InnerException); });
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly partial struct UniTask
    {
        internal readonly Task task; // null: already completed successfully

        public UniTask(Task task) { this.task = task; }

        public UniTaskStatus Status => TaskStatusHelper.ToStatus(task);
        public Awaiter GetAwaiter() => new Awaiter(task);
        public Task AsTask() => task ?? Task.CompletedTask;
        public UniTask Preserve() => this; // a Task may be awaited many times already

        /// <summary>Runs it without awaiting; a failure is written to the Unity log (Debug.LogException).</summary>
        public void Forget() => TaskStatusHelper.Forget(task);

        public override string ToString() => "UniTask(" + Status + ")";

        public readonly struct Awaiter : ICriticalNotifyCompletion, IPlayerLoopAwaiter
        {
            private readonly Task _task;
            public Awaiter(Task task) { _task = task; }
            public bool IsCompleted => _task == null || _task.IsCompleted;
            public void GetResult() { _task?.GetAwaiter().GetResult(); }
            public void OnCompleted(Action continuation) => UnsafeOnCompleted(continuation);
            public void UnsafeOnCompleted(Action continuation)
            {
                if (IsCompleted) continuation();
                else TaskStatusHelper.OnCompleted(_task, continuation);
            }
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        internal readonly Task<T> task; // null: completed with `result`
        private readonly T result;

        public UniTask(T result) { this.result = result; task = null; }
        public UniTask(Task<T> task) { this.task = task; result = default; }

        public UniTaskStatus Status => TaskStatusHelper.ToStatus(task);
        public Awaiter GetAwaiter() => new Awaiter(task, result);
        public Task<T> AsTask() => task ?? Task.FromResult(result);
        public UniTask AsUniTask() => new UniTask(task);
        public UniTask<T> Preserve() => this;

        /// <summary>Runs it without awaiting; a failure is written to the Unity log (Debug.LogException).</summary>
        public void Forget() => TaskStatusHelper.Forget(task);

        public override string ToString() => task == null ? "(" + result + ")" : "UniTask<" + typeof(T).Name + ">(" + Status + ")";

        public readonly struct Awaiter : ICriticalNotifyCompletion, IPlayerLoopAwaiter
        {
            private readonly Task<T> _task;
            private readonly T _result;
            public Awaiter(Task<T> task, T result) { _task = task; _result = result; }
            public bool IsCompleted => _task == null || _task.IsCompleted;
            public T GetResult() => _task == null ? _result : _task.GetAwaiter().GetResult();
            public void OnCompleted(Action continuation) => UnsafeOnCompleted(continuation);
            public void UnsafeOnCompleted(Action continuation)
            {
                if (IsCompleted) continuation();
                else TaskStatusHelper.OnCompleted(_task, continuation);
            }
        }
    }

    /// <summary>Return type of fire-and-forget `async UniTaskVoid` methods; their failures are logged by the builder.</summary>
    [AsyncMethodBuilder(typeof(AsyncUniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        public void Forget() { }
    }
}
