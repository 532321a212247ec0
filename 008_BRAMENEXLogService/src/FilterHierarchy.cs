/*
 * Builds a flat, ordered list of FilterNode entries from dotted names supplied by a subclass. The
 * constructor runs three steps in a fixed order. First the subclass fills _filteredNames, then
 * each name is split on dots. Last, every prefix of every name becomes a node, unless a node with
 * the same full prefix already exists. Prefixes are added shortest first, so a node always comes
 * after its parent in Nodes.
 */
using System.Collections.Generic;

namespace BRAMENEX.LogService
{
    public abstract class FilterHierarchy
    {
        public List<FilterNode> Nodes { get; } = new List<FilterNode>();
        
        protected readonly List<string> _filteredNames = new List<string>();
        
        private string[][] _splittedFilteredNames;

        /// <summary>
        /// SetFilteredNames is virtual and called from this constructor, so a subclass override
        /// runs before the subclass's own constructor body.
        /// </summary>
        public FilterHierarchy()
        {
            SetFilteredNames();
            SplitName();
            CreateHierarchyGraph();
        }

        protected abstract void SetFilteredNames();

        protected void SplitName()
        {
            _splittedFilteredNames = new string[_filteredNames.Count][];
            for (int n = 0; n < _splittedFilteredNames.Length; n++)
            {
                _splittedFilteredNames[n] = _filteredNames[n].Split('.');
            }
        }

        /// <summary>
        /// Example: "BRAMENEX.LogService" yields BRAMENEX at depth 0 and BRAMENEX.LogService at
        /// depth 1. A later "BRAMENEX.Other" adds only its depth-1 node. DisplayedName is the last
        /// segment.
        /// </summary>
        protected void CreateHierarchyGraph()
        {
            for (int n = 0; n < _splittedFilteredNames.Length; n++)
            {
                string uniqueName = string.Empty;
                
                for (int i = 0; i < _splittedFilteredNames[n].Length; i++)
                {
                    if (i == 0)
                    {
                        uniqueName += _splittedFilteredNames[n][i];
                    }
                    else
                    {
                        uniqueName += "." + _splittedFilteredNames[n][i];
                    }

                    var currentClassNode = new FilterNode(_splittedFilteredNames[n][i], uniqueName, i);
                    
                    // The duplicate check scans every existing node, so the cost grows with the
                    // node count times the prefix count.
                    if (!Nodes.Exists(node => node.UniqueName.Equals(currentClassNode.UniqueName)))
                    {
                        Nodes.Add(currentClassNode);
                    }
                }
            }
        }
    }
}
