/*
 * Shows the active back and arrow sprites while a dropdown list exists, and puts the casual
 * sprites back when it is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public sealed class DropdownTemplateAnimator : MonoBehaviour
    {
        [SerializeField]
        private Image _arrowImage;

        [SerializeField]
        private Image _backImage;

        [Header("Settings")] 
        
        [SerializeField]
        private Sprite _dropdownActive;
        [SerializeField]
        private Sprite _dropdownCasual;
        
        [SerializeField]
        private Sprite _arrowActive;
        [SerializeField]
        private Sprite _arrowCasual;

        private void Start()
        {
            // Only the list Unity's Dropdown instantiates as "Dropdown List" switches to active.
            // OnDestroy restores the casual sprites for any object.
            if (this.name != "Dropdown List")
                return;

            _backImage.sprite = _dropdownActive;
            _arrowImage.sprite = _arrowActive;
        }

        private void OnDestroy()
        {
            _backImage.sprite = _dropdownCasual;
            _arrowImage.sprite = _arrowCasual;
        }
    }
}
