/*
 * Builds the folder paths for saved behaviour schemes, their backups, unit schemes and the unit
 * artefact cache; every property combines them anew from Application.persistentDataPath on each
 * read.
 */
using System.IO;
using UnityEngine;

namespace LORNEREX.Runtime.Infrastructure.AssetManagement
{
    /// <summary>
    /// Folders of the behaviour schemes (.graphml) under Application.persistentDataPath.
    /// </summary>
    public static class SchemeSavesNames
    {
        public static string SchemesDirectoryPath => Path.Combine(Application.persistentDataPath, "UserSchemes");
        /// <summary>
        /// Backups sits inside the user schemes folder, so deleting that folder removes the backups
        /// too.
        /// </summary>
        public static string BackupsDirectoryPath => Path.Combine(SchemesDirectoryPath, "Backups");
        public static string UnitSchemesDirectoryPath => Path.Combine(Application.persistentDataPath, "UnitSchemes");
        public static string UnitArtefactsCacheDirectoryPath => Path.Combine(Application.persistentDataPath, "UnitArtefactsCache");
    }
}
