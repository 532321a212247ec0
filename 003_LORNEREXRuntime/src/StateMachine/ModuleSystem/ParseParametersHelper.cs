/*
 * Static parsers that turn a command's text parameter into a bool, float or Unity Color, throwing
 * ArgumentException on anything they don't recognise.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem
{
    public abstract class ParseParametersHelper
    {
        public static bool ParseMinMaxParameter(string parameters)
        {
            // Matching is exact and case-sensitive; only "max" and "min" pass, and null falls to
            // the throwing branch.
            return parameters switch
            {
                "max" => true,
                "min" => false,
                _ => throw new ArgumentException($"Parameter is {parameters}, should \u043c\u0430\u043a\u0441/\u043c\u0438\u043d")
            };
        }

        /// <summary>
        /// Reads a typed-in number with either decimal separator, e.g. "2.5" or "2,5".
        /// </summary>
        public static float ParseFloatParameter(string parameters)
        {
            // Null skips Replace and makes TryParse fail, so it throws; commas become dots before
            // an invariant parse, so "1,000" reads as 1.
            if (float.TryParse(parameters?.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
                return value;

            throw new ArgumentException($"Parameter is {parameters}, should be a number");
        }

        public static Color ParseColorHelper(string parameters)
        {
            return parameters switch
            {
                "red" => Color.red,
                "green" => Color.green,
                "blue" => Color.blue,
                _ => throw new ArgumentException($"Parameter is {parameters}, should be \u043a\u0440\u0430\u0441\u043d\u044b\u0439/\u0437\u0435\u043b\u0435\u043d\u044b\u0439/\u0441\u0438\u043d\u0438\u0439")
            };
        }
    }
}
