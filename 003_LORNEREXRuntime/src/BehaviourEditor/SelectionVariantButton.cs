/*
 * Shows one selectable option as a label with an optional icon, and raises Pressed with itself
 * when clicked, so one handler can serve many buttons. The click listener is added in OnEnable and
 * removed in OnDisable, so it is attached only while the button is enabled.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public class SelectionVariantButton : MonoBehaviour
    {
        [SerializeField]
        private Button _button;

        [SerializeField]
        private TMP_Text _label;

        [SerializeField]
        private Image _image;

        public event Action<SelectionVariantButton> Pressed;

        public void Init(string text, Sprite icon)
        {
            _label.text = text;

            if (icon == null)
            {
                _image.gameObject.SetActive(false);

                return;
            }

            _image.gameObject.SetActive(true);
            _image.sprite = icon;
        }

        private void OnEnable()
        {
            _button.onClick.AddListener(OnButtonClicked);
        }

        private void OnDisable()
        {
            _button.onClick.RemoveListener(OnButtonClicked);
        }

        private void OnButtonClicked()
        {
            Pressed?.Invoke(this);
        }
    }
}
