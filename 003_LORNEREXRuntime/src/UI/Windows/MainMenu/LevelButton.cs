/*
 * A menu level button that shows a selection frame while the pointer hovers over it. When
 * disabled, it tints its icon with a serialized colour and stops accepting clicks.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LORNEREX.Runtime.UI.Windows.MainMenu
{
    public class LevelButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private GameObject _frameSelection;
        [SerializeField] private Image _icon;

        [Header("Settings")]
        [SerializeField] private Color _disabledColor;
        
        public Button Button;

        private void SetSelect(bool select)
        {
            // The frame appears only if the button is interactable when the pointer enters.
            // SetEnabled(false) during a hover leaves an open frame until the pointer exits.
            _frameSelection.SetActive(select && Button.interactable);
        }

        public void SetEnabled(bool isEnabled)
        {
            _icon.color = isEnabled ? Color.white : _disabledColor;
            Button.interactable = isEnabled;
        }

        public void SetIcon(Sprite icon)
        {
            _icon.sprite = icon;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            SetSelect(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            SetSelect(false);
        }
    }
}
