/*
 * Serializable record pairing a dead unit's name with its log lines.
 */
using System;
using System.Collections.Generic;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters
{
    [Serializable]
    public class DeadUnitLogs
    {
        public string Name;
        public List<string> Logs;
    }
}
