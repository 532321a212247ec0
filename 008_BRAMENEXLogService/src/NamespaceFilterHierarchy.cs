/*
 * Collects each distinct namespace of the executing assembly's types in discovery order, skipping
 * types that have no namespace. The base class then expands each dotted namespace into one node
 * per prefix.
 */
using System;
using System.Reflection;

namespace BRAMENEX.LogService
{
    public class NamespaceFilterHierarchy : FilterHierarchy
    {        
        protected override void SetFilteredNames()
        {
            foreach (var type in Assembly.GetExecutingAssembly().GetTypes())
            {
                var getNamespace = type.Namespace;
                
                if (getNamespace != null && !_filteredNames.Contains(getNamespace))
                {
                    _filteredNames.Add(getNamespace);
                }
            }
        }
    }
}
