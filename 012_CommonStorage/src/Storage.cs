/*
 * Wraps one Java storage object bound to a package name and content resolver; each method forwards
 * its arguments to the Java method of the same name and returns that result.
 */
using UnityEngine;

namespace CommonStorage
{
    internal sealed class Storage
    {
        // Java-хранилище.
        private readonly AndroidJavaObject _javaStorage;

        public Storage(string packageName, AndroidJavaObject contentResolver)
        {
            _javaStorage =
                new AndroidJavaObject("org.privomex.commonstorage.CommonStorage", packageName, contentResolver);
        }

        public string Get(string key)
        {
            return _javaStorage.Call<string>("get", key);
        }

        public bool Has(string key)
        {
            return _javaStorage.Call<bool>("has", key);
        }

        public void Set(string key, string value)
        {
            _javaStorage.Call("set", key, value);
        }
    }
}
