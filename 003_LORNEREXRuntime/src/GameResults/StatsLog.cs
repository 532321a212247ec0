/*
 * Appends timestamped lines to stats.log under Application.dataPath and shortens tokens for
 * display in the log.
 */
using System;
using System.IO;
using UnityEngine;

namespace LORNEREX.Runtime.GameResults
{
    public static class StatsLog
    {
        private static string FilePath = Path.Combine(Application.dataPath, "stats.log");

        /// <summary>
        /// A blank line separates sessions, followed by two header lines.
        /// </summary>
        public static void Reset(string info)
        {
            File.AppendAllText(FilePath, "\n");
            Log("New session started");
            Log(info);
        }

        public static void Log(string message)
        {
            File.AppendAllText(FilePath, $"[{DateTime.Now.ToLongTimeString()}] {message}\n");
        }

        /// <summary>
        /// Null or empty input gives "none", and tokens under 20 characters come back whole. Longer
        /// tokens keep their first 20 characters plus "..", so a 20-character token becomes 22
        /// characters.
        /// </summary>
        public static string ShortToken(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return "none";
            }

            if (token.Length < 20)
            {
                return token;
            }

            return token.Substring(0, 20) + "..";
        }
    }
}
