using System.Collections.Generic;

namespace CR.DataService
{
    /// <summary>
    /// Turns the storage into text and back, keeping the type of each stored value.
    /// </summary>
    public interface IDataEncoder
    {
        string Encode(Dictionary<string, object> storage);

        Dictionary<string, object> Decode(string encodedStorage);
    }
}
