/*
 * Collects named string or integer values for one analytics event. GetParametersAsObject hands out
 * the live dictionary itself.
 */
using System.Collections.Generic;

namespace LORNEREX.Runtime.Analytics
{
    public class CustomAnalyticsParameters
    {
        private readonly Dictionary<string, object> _parameters = new();
        
        public void AddParameter(string key, string value)
        {
            // Dictionary.Add throws on a key already present, so each key can be added only once
            // per instance.
            _parameters.Add(key, value);
        }
        
        public void AddParameter(string key, int value)
        {
            _parameters.Add(key, value);
        }

        public Dictionary<string, object> GetParametersAsObject()
        {
            return _parameters;
        }
    }
}
