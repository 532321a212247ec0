// Stand-in for Unity (AndroidJNI module): AndroidJavaObject/Class/Proxy. There is no Java VM here, so creating one throws. Not the real engine.
using System;

namespace UnityEngine
{
    /// <summary>The game only reaches these when Application.platform is Android; off Android they throw PlatformNotSupportedException.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) => throw NoJava(className);
        protected AndroidJavaObject() { }

        protected static Exception NoJava(string what) => new PlatformNotSupportedException("AndroidJavaObject (" + what + ") needs the Android player; this stand-in has no Java VM.");

        public void Call(string methodName, params object[] args) => throw NoJava(methodName);
        public T Call<T>(string methodName, params object[] args) => throw NoJava(methodName);
        public void CallStatic(string methodName, params object[] args) => throw NoJava(methodName);
        public T CallStatic<T>(string methodName, params object[] args) => throw NoJava(methodName);
        public T Get<T>(string fieldName) => throw NoJava(fieldName);
        public void Set<T>(string fieldName, T val) => throw NoJava(fieldName);
        public T GetStatic<T>(string fieldName) => throw NoJava(fieldName);
        public void SetStatic<T>(string fieldName, T val) => throw NoJava(fieldName);
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) => throw NoJava(className);
    }

    public class AndroidJavaProxy
    {
        public readonly string javaInterfaceName;
        public AndroidJavaProxy(string javaInterface) { javaInterfaceName = javaInterface; }
        public virtual AndroidJavaObject Invoke(string methodName, object[] args) => null;
    }
}
