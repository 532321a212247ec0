using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

namespace BuildTools.Scripts
{
    /// <summary>
    /// The text whose content a click copies; the click itself is handled in CopyToClipboard.cs.
    /// </summary>
    public partial class CopyToClipboard : IPointerClickHandler
    {
        [SerializeField]
        private TMP_Text _text;
    }
}
