namespace CR.DataService
{
    /// <summary>
    /// Key-value save storage. Set changes the storage in memory; Save writes it to disk.
    /// </summary>
    public interface IDataService
    {
        bool TryGet<T>(string key, out T value);

        /// <summary>
        /// Gives defaultValue and returns false when the key is missing.
        /// </summary>
        bool TryGet<T>(string key, out T value, T defaultValue);

        void Set<T>(string key, T value);

        void Save<T>(string key, T value);

        void Save();
    }
}
