using UnityEngine;

namespace CR.PoolService
{
    /// <summary>
    /// Hands out active instances of one prefab and takes them back for reuse.
    /// </summary>
    public interface IGameObjectPool<T>
    {
        /// <summary>
        /// The container the pooled instances are created under.
        /// </summary>
        Transform Parent { get; }

        /// <summary>
        /// A released instance is reused before a new one is created; it comes back active at the
        /// given pose.
        /// </summary>
        T Get(Vector3 position, Quaternion rotation);

        /// <summary>
        /// Deactivates the instance and keeps it for the next Get.
        /// </summary>
        void Release(T element);
    }
}
