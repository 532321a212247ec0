/*
 * One name and value row in an ability tooltip, and Init sets both texts.
 */
using TMPro;
using UnityEngine;

namespace LORNEREX.Runtime.UI.Tooltips
{
    public sealed class TooltipParameter : MonoBehaviour
    {
        [SerializeField] private TMP_Text _label;
        [SerializeField] private TMP_Text _value;

        public void Init(string name, string value)
        {
            _label.text = name;
            _value.text = value;
        }
    }
}
