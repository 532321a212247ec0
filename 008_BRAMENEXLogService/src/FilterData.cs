/*
 * Serializable record of one filter entry as stored in the JSON filter files.
 */
namespace BRAMENEX.LogService
{
    [System.Serializable]
    public class FilterData
    {
        public bool IsActive;
        public string DisplayedName;
        /// <summary>
        /// LoggerConfiguration matches this text against type full names.
        /// </summary>
        public string UniqueFullName;
        public int ID;
        public int Depth;
    }
}
