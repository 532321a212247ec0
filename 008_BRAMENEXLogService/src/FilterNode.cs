/*
 * Immutable node of a filter hierarchy. It holds the last name segment for display, the full
 * dotted prefix that identifies it, and its zero-based depth.
 */
namespace BRAMENEX.LogService
{
    public class FilterNode
    {
        public string DisplayedName  { get; }
        public string UniqueName  { get; }
        public int DepthLevel { get; }

        public FilterNode(string displayedName, string uniqueName, int depthLevel)
        {
            DisplayedName = displayedName;
            UniqueName = uniqueName;
            DepthLevel = depthLevel;
        }
    }
}
