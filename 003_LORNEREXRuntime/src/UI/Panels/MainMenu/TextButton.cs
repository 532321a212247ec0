/*
 * Thin wrapper around a UI button with a background image and a text label, exposing setters for
 * both and click subscription.
 */
using LORNEREX.Runtime.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace LORNEREX.Runtime.UI.Panels.MainMenu
{
    public class TextButton : MonoBehaviour
    {
        [SerializeField]
        private Button _button;
        [SerializeField]
        private Image _back;
        [SerializeField]
        private TMP_Text _text;
        
        public void SetText(string text) => _text.text = text;
        public void SetBack(Sprite sprite) => _back.sprite = sprite;

        public void Subscribe(UnityAction action) => _button.onClick.AddListener(action);
        /// <summary>
        /// Removes every click listener on the button, not only those added through Subscribe.
        /// </summary>
        public void Unsubscribe() => _button.onClick.RemoveAllListeners();
    }
}
