// Stand-in for the Unity fork of Newtonsoft.Json: Newtonsoft.Json.Utilities.AotHelper. Not the real library.
// The fork's helpers keep generic types from being stripped by IL2CPP; on .NET nothing is stripped, so they do nothing.
namespace Newtonsoft.Json.Utilities
{
    public static class AotHelper
    {
        public static void EnsureType<T>()
        {
        }

        public static void EnsureList<T>()
        {
        }

        public static void EnsureDictionary<TKey, TValue>()
        {
        }
    }
}
