// Stand-in for Cysharp UniTask: async method builders for `async UniTask`, `async UniTask<T>` and `async UniTaskVoid`. Not the real library.
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Cysharp.Threading.Tasks
{
    /// <summary>
    /// Awaits of anything that is not a player-loop awaiter (System Tasks, ValueTasks, Task.Yield ...) are wrapped so
    /// the method resumes on the player loop, as Unity's main-thread context would make it; they count as in-flight I/O.
    /// </summary>
    internal static class AwaitHelper<TAwaiter> where TAwaiter : INotifyCompletion
    {
        public static readonly bool OnPlayerLoop = typeof(IPlayerLoopAwaiter).IsAssignableFrom(typeof(TAwaiter));
    }

    internal readonly struct MarshallingAwaiter<TAwaiter> : ICriticalNotifyCompletion where TAwaiter : INotifyCompletion
    {
        private readonly TAwaiter _inner;
        public MarshallingAwaiter(TAwaiter inner) { _inner = inner; }
        public void OnCompleted(Action continuation) => UnsafeOnCompleted(continuation);
        public void UnsafeOnCompleted(Action continuation)
        {
            UniTaskLoop.BeginIO();
            Action back = () => { UniTaskLoop.Post(continuation); UniTaskLoop.EndIO(); };
            if (_inner is ICriticalNotifyCompletion critical) critical.UnsafeOnCompleted(back);
            else _inner.OnCompleted(back);
        }
    }

    public struct AsyncUniTaskMethodBuilder
    {
        private AsyncTaskMethodBuilder _builder;
        public static AsyncUniTaskMethodBuilder Create() => new AsyncUniTaskMethodBuilder { _builder = AsyncTaskMethodBuilder.Create() };
        public UniTask Task => new UniTask(_builder.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => _builder.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => _builder.SetStateMachine(stateMachine);
        public void SetResult() => _builder.SetResult();
        public void SetException(Exception exception) => _builder.SetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            // Awaiters that are not UniTask's own are wrapped here. Their continuation is queued
            // with UniTaskLoop.Post and first runs at a later EngineLoop.Updated, and the await
            // counts in PendingIO until then. The real builder instead hands its continuation
            // straight to the awaiter's OnCompleted.
            if (AwaitHelper<TAwaiter>.OnPlayerLoop) { _builder.AwaitOnCompleted(ref awaiter, ref stateMachine); return; }
            var wrapped = new MarshallingAwaiter<TAwaiter>(awaiter);
            _builder.AwaitUnsafeOnCompleted(ref wrapped, ref stateMachine);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
            => AwaitOnCompleted(ref awaiter, ref stateMachine);
    }

    public struct AsyncUniTaskMethodBuilder<T>
    {
        private AsyncTaskMethodBuilder<T> _builder;
        public static AsyncUniTaskMethodBuilder<T> Create() => new AsyncUniTaskMethodBuilder<T> { _builder = AsyncTaskMethodBuilder<T>.Create() };
        public UniTask<T> Task => new UniTask<T>(_builder.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => _builder.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => _builder.SetStateMachine(stateMachine);
        public void SetResult(T result) => _builder.SetResult(result);
        public void SetException(Exception exception) => _builder.SetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            // As in the non-generic builder, a foreign awaiter resumes through the player-loop
            // queue rather than directly from the awaiter's own callback.
            if (AwaitHelper<TAwaiter>.OnPlayerLoop) { _builder.AwaitOnCompleted(ref awaiter, ref stateMachine); return; }
            var wrapped = new MarshallingAwaiter<TAwaiter>(awaiter);
            _builder.AwaitUnsafeOnCompleted(ref wrapped, ref stateMachine);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
            => AwaitOnCompleted(ref awaiter, ref stateMachine);
    }

    /// <summary>`async UniTaskVoid`: nobody awaits it, so an exception (other than cancellation) goes to Debug.LogException.</summary>
    public struct AsyncUniTaskVoidMethodBuilder
    {
        private AsyncUniTaskMethodBuilder _inner;
        public static AsyncUniTaskVoidMethodBuilder Create() => new AsyncUniTaskVoidMethodBuilder { _inner = AsyncUniTaskMethodBuilder.Create() };
        public UniTaskVoid Task => default;
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => _inner.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => _inner.SetStateMachine(stateMachine);
        public void SetResult() { }
        public void SetException(Exception exception) => UniTaskLoop.LogUnobserved(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
            => _inner.AwaitOnCompleted(ref awaiter, ref stateMachine);

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
            => _inner.AwaitOnCompleted(ref awaiter, ref stateMachine);
    }
}
