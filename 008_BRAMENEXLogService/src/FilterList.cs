/*
 * Root object of the filter JSON files; JsonUtility fills ChangedItems from the matching key.
 */
using System.Collections.Generic;

namespace BRAMENEX.LogService
{
    [System.Serializable]
    public class FilterList
    {
        public List<FilterData> ChangedItems;
    }
}
