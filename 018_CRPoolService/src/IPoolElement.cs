namespace CR.PoolService
{
    /// <summary>
    /// An object a GameObjectPool hands out; it is told its pool once, when the pool creates it,
    /// so it can release itself.
    /// </summary>
    public interface IPoolElement<T>
    {
        void SetPool(IGameObjectPool<T> pool);
    }
}
