/*
 * A ScriptableObject asset, created from the Dev/Databases menu, that holds an editable list of
 * tool models.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Core.CodeBase.Runtime.Tools.Models;
using UnityEngine;

namespace LORNEREX.Runtime.Core.CodeBase.Runtime.Tools
{
    [CreateAssetMenu(menuName = "Dev/Databases/ToolsDatabase", fileName = "ToolsDatabase")]
    public sealed class ToolsDatabase : ScriptableObject
    {
        public List<ToolModel> Tools;
    }
}
