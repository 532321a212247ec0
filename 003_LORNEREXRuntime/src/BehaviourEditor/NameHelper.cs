/*
 * String helpers that split a dotted "Module.Variant" name at its first dot. Null or empty input
 * is returned unchanged.
 */
using System;
using LORNEREX.Runtime.Extensions;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public static class NameHelper
    {
        public static string GetModulePart(string fullName)
        {
            if (fullName.IsNullOrEmpty())
            {
                return fullName;
            }

            var pointPos = fullName.IndexOf('.');

            if (pointPos >= 0)
            {
                return fullName[..pointPos];
            }

            // Without a dot there is no module part, so an empty string is returned.
            return string.Empty;
        }

        public static string GetVariantPart(string fullName)
        {
            if (fullName.IsNullOrEmpty())
            {
                return fullName;
            }

            var pointPos = fullName.IndexOf('.');

            if (pointPos >= 0)
            {
                // Indexes from the end. For "ab.cd" the length is 5 and the dot is at 2, so ^2
                // takes "cd". For "a.b.c" the result is "b.c".
                return fullName[^(fullName.Length - pointPos - 1)..];
            }

            // Without a dot the whole name counts as the variant.
            return fullName;
        }

        public static (string module, string variant) Split(string fullName)
        {
            if (fullName.IsNullOrEmpty())
            {
                return (fullName, fullName);
            }

            return (GetModulePart(fullName), GetVariantPart(fullName));
        }
    }
}
