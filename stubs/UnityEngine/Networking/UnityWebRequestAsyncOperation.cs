// Stand-in for UnityEngine.Networking.UnityWebRequestAsyncOperation: the AsyncOperation returned by SendWebRequest. Not the real library.
namespace UnityEngine.Networking
{
    /// <summary>isDone turns true (and `completed` fires) on the player loop when the request ends.</summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }

        public UnityWebRequest webRequest { get; }

        internal void MarkDone() => Complete(); // Core's AsyncOperation: progress 1, isDone, then `completed`
    }
}
