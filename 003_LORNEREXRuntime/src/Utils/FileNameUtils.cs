/*
 * Finds a file path that is not yet in use by adding a counter to the file name.
 */
using System.IO;

namespace LORNEREX.Runtime.Utils
{
    public static class FileNameUtils
    {
        public static string GetUniqueFilePath(string filePath)
        {
            var outputPath = filePath;
            var counter = 2;
            
            var dir = Path.GetFileNameWithoutExtension(filePath);
            var extension = Path.GetExtension(filePath);

            while (File.Exists(outputPath))
            {
                // Example: if a.txt exists, this tries a (2).txt, then a (3).txt, and so on, in
                // the same folder.
                outputPath = Path.Combine(Path.GetDirectoryName(outputPath), $"{dir} ({counter}){extension}");
                counter++;
            }

            return outputPath;
        }
    }
}
