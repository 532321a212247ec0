/*
 * Clears all PlayerPrefs at startup when asked to, either by a JSON config file beside the
 * application's data folder or by a command-line switch. Initialize first reads the optional file
 * and then scans the arguments. The two checks are independent, so both can clear in the same run,
 * and a read or parse failure is only logged before the argument scan.
 */
using UnityEngine;

namespace LORNEREX.Runtime
{
    public static class BootConfig
    {
        private const string k_DataFileName = "BootConfig.json";

        private static string GetFilePath() 
            => System.IO.Path.Combine(Application.dataPath, k_DataFileName);

        /// <summary>
        /// Unity calls this once on load by itself, so no caller in code is needed.
        /// </summary>
        [RuntimeInitializeOnLoadMethod]
        private static void Initialize() {
            try
            {
                //file of Config must be near with apk to edit before running
                string filePath = GetFilePath();
                // A missing file is not an error: the file check is skipped and only the command
                // line can trigger a clear.
                if (System.IO.File.Exists(filePath)) 
                {
                    string dataAsJson = System.IO.File.ReadAllText(filePath);
                    Config loadedData = JsonUtility.FromJson<Config>(dataAsJson);

                    if (loadedData.ClearStart)
                    {
                        ClearPlayer();
                    }
                }
            }
            catch (System.Exception ex)
            {
                UnityEngine.Debug.LogException(ex);
            }
            
            //get clear flag from command line
            //format "...\app.exe -clearPlayer
            string[] args = System.Environment.GetCommandLineArgs();
            foreach (var arg in args)
            {
                if (arg.Equals("-clearPlayer"))
                {
                    ClearPlayer();
                }
            }
        }

        private static void ClearPlayer()
        {
            PlayerPrefs.DeleteAll();
            UnityEngine.Debug.Log("Clearing player on fresh start");
        }
        
        [System.Serializable]
        private class Config
        {
            public bool ClearStart;
        }
    }
}
