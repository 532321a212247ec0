/*
 * Copies the current text of _text to the system clipboard when this object receives a pointer
 * click.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

namespace BuildTools.Scripts
{
    public partial class CopyToClipboard : MonoBehaviour
    {
        public void OnPointerClick(PointerEventData eventData)
        {
            // Replaces whatever the system clipboard held before.
            GUIUtility.systemCopyBuffer = _text.text;
        }
    }
}
