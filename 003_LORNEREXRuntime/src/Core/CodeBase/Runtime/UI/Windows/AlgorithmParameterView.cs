/*
 * One name/value row inside an algorithm entry: Display fills both texts and hides the separator
 * when isLast is true, so the final row shows no divider.
 */
using TMPro;
using UnityEngine;

namespace LORNEREX.Runtime.Core.CodeBase.Runtime.UI.Windows
{
    public class AlgorithmParameterView : MonoBehaviour
    {
        [SerializeField] private TMP_Text _parameterNameText;
        [SerializeField] private TMP_Text _parameterValueText;

        [SerializeField] private GameObject _separateLine;

        public void Display(string parameterName, string parameterValue, bool isLast)
        {
            _parameterNameText.text = parameterName;
            _parameterValueText.text = parameterValue;
            
            _separateLine.SetActive(!isLast);
        }
    }
}
