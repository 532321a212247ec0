// Stand-in for Cysharp UniTask: awaiting Unity AsyncOperations and UnityWebRequests, and UnityWebRequestException. Not the real library.
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;

namespace Cysharp.Threading.Tasks
{
    /// <summary>Thrown by an awaited UnityWebRequest whose result is not Success (connection, HTTP or data error).</summary>
    public class UnityWebRequestException : Exception
    {
        public UnityWebRequestException(UnityWebRequest unityWebRequest)
        {
            UnityWebRequest = unityWebRequest;
            Result = unityWebRequest.result;
            Error = unityWebRequest.error;
            ResponseCode = unityWebRequest.responseCode;
            ResponseHeaders = unityWebRequest.GetResponseHeaders();
            if (unityWebRequest.downloadHandler is DownloadHandlerBuffer buffer) Text = buffer.text;
        }

        public UnityWebRequest UnityWebRequest { get; }
        public UnityWebRequest.Result Result { get; }
        public string Error { get; }
        /// <summary>The response body when the request had a buffer download handler.</summary>
        public string Text { get; }
        public long ResponseCode { get; }
        public Dictionary<string, string> ResponseHeaders { get; }

        /// <summary>The error, then the response body on the next line when there is one.</summary>
        public override string Message => string.IsNullOrEmpty(Text) ? Error : Error + Environment.NewLine + Text;
    }

    public static class UnityAsyncExtensions
    {
        public static UniTask.Awaiter GetAwaiter(this AsyncOperation asyncOperation) => asyncOperation.ToUniTask().GetAwaiter();

        public static UniTask WithCancellation(this AsyncOperation asyncOperation, CancellationToken cancellationToken)
            => asyncOperation.ToUniTask(cancellationToken: cancellationToken);

        /// <summary>Completes at the first EngineLoop.Updated that sees isDone (at once when it is done already).</summary>
        public static UniTask ToUniTask(this AsyncOperation asyncOperation, IProgress<float> progress = null,
            PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            if (asyncOperation == null) throw new ArgumentNullException(nameof(asyncOperation));
            if (cancellationToken.IsCancellationRequested) return UniTask.FromCanceled(cancellationToken);
            if (asyncOperation.isDone) return UniTask.CompletedTask;
            return UniTask.OnPlayerLoop(() =>
            {
                progress?.Report(asyncOperation.progress);
                return (asyncOperation.isDone, true);
            }, cancellationToken).AsUniTask();
        }

        public static UniTask<UnityWebRequest>.Awaiter GetAwaiter(this UnityWebRequestAsyncOperation asyncOperation)
            => asyncOperation.ToUniTask().GetAwaiter();

        /// <summary>
        /// The request once it ended with Success; otherwise UnityWebRequestException. A cancelled token aborts the
        /// request and ends with OperationCanceledException.
        /// </summary>
        public static UniTask<UnityWebRequest> WithCancellation(this UnityWebRequestAsyncOperation asyncOperation, CancellationToken cancellationToken)
            => asyncOperation.ToUniTask(cancellationToken: cancellationToken);

        public static UniTask<UnityWebRequest> ToUniTask(this UnityWebRequestAsyncOperation asyncOperation, IProgress<float> progress = null,
            PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            if (asyncOperation == null) throw new ArgumentNullException(nameof(asyncOperation));
            UnityWebRequest request = asyncOperation.webRequest;
            if (cancellationToken.IsCancellationRequested)
            {
                request.Abort();
                return UniTask.FromCanceled<UnityWebRequest>(cancellationToken);
            }
            if (asyncOperation.isDone)
            {
                return request.result == UnityWebRequest.Result.Success
                    ? UniTask.FromResult(request)
                    : UniTask.FromException<UnityWebRequest>(new UnityWebRequestException(request));
            }
            return UniTask.OnPlayerLoop(() =>
            {
                progress?.Report(asyncOperation.progress);
                if (!asyncOperation.isDone) return (false, null);
                if (request.result != UnityWebRequest.Result.Success) throw new UnityWebRequestException(request);
                return (true, request);
            }, cancellationToken, request.Abort);
        }
    }
}
