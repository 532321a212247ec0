/*
 * Copies text to the system clipboard through Unity's copy buffer.
 */
using UnityEngine;
using System.Security.Cryptography;

namespace LORNEREX.Runtime.Utils
{
    public static class ClipboardUtils
    {
        public static void CopyToClipboard(string text) 
            => GUIUtility.systemCopyBuffer = text;
    }
}
