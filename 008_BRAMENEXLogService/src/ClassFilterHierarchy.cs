/*
 * Lists the simple names of the executing assembly's non-interface types, without duplicates and
 * sorted, as flat input for the base hierarchy builder.
 */
using System;
using System.Reflection;

namespace BRAMENEX.LogService
{
    public class ClassFilterHierarchy : FilterHierarchy
    {        
        protected override void SetFilteredNames()
        {
            foreach (Type type in Assembly.GetExecutingAssembly().GetTypes())
            {
                // Names starting with '<' or '_' are skipped. Short names carry no namespace, so
                // each kept name normally becomes a single depth-0 node.
                if (!type.IsInterface && 
                    !_filteredNames.Contains(type.Name) && 
                    !type.Name.StartsWith("<") && 
                    !type.Name.StartsWith("_"))
                {
                    _filteredNames.Add(type.Name);
                }
            }

            _filteredNames.Sort();
        }
    }
}
