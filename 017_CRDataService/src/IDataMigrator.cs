using System.Collections.Generic;

namespace CR.DataService
{
    /// <summary>
    /// Hooks the data service calls on every load: first on the encoded text, then on the decoded storage.
    /// </summary>
    public interface IDataMigrator
    {
        string BeforeDecode(string encodedStorage);

        void Migrate(Dictionary<string, object> storage);
    }
}
