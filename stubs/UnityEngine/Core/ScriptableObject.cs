// Stand-in for UnityEngine: ScriptableObject (assets: no scene, no lifecycle). Not the real library.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public ScriptableObject() { }
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError($"Instance of {type} couldn't be created because it is not a concrete ScriptableObject type.");
                return null;
            }
            // Only the constructor runs in this stub, whereas Unity also calls Awake and OnEnable
            // on the new instance.
            try { return (ScriptableObject)Activator.CreateInstance(type, true); }
            catch (System.Reflection.TargetInvocationException e) { throw e.InnerException ?? e; }
        }
        public static ScriptableObject CreateInstance(string className) => CreateInstance(TypeHelper.Find(className));
        public void SetDirty() { }
    }
}
