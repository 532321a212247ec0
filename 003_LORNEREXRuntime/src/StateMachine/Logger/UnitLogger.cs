/*
 * Keeps a rolling in-memory log of at most 64 messages on a Unity object and drops the oldest
 * entry when a new one overflows it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORNEREX.Runtime.StateMachine.Logger
{
    public class UnitLogger : MonoBehaviour
    {
        private const int MaxSize = 64;
        
        /// <summary>
        /// Serialized so that Unity shows the current entries in the inspector.
        /// </summary>
        [SerializeField] private List<string> _logs = new List<string>(MaxSize);

        public void Log(string message)
        {
            _logs.Add(message);

            if (_logs.Count > MaxSize)
            {
                _logs.RemoveAt(0);
            }
        }

        public IEnumerable<string> GetLogs()
        {
            return _logs;
        }

        public void CleanUp()
        {
            _logs.Clear();
        }

        public string GetLogByIndex(int index)
        {
            // An out-of-range index returns an empty string instead of throwing.
            if (index < 0 || index >= _logs.Count)
            {
                return "";
            }

            return _logs[index];
        }
    }
}
