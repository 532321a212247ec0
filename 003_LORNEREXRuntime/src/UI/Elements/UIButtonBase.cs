using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX.Runtime.UI.Elements
{
    /// <summary>
    /// Base of HUD buttons: the Button on the same object calls OnPressed while subscribed. Start
    /// runs Init and then SubscribeUpdates, so a creator may set the button up right after
    /// instantiating it; OnDestroy undoes the subscriptions of a started button.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public abstract class UIButtonBase : MonoBehaviour
    {
        private Button _button;
        private bool _isSubscribed;

        protected Button Button => _button != null ? _button : _button = GetComponent<Button>();

        protected virtual void Start()
        {
            Init();
            SubscribeUpdates();
            _isSubscribed = true;
        }

        protected virtual void OnDestroy()
        {
            if (_isSubscribed)
                UnsubscribeUpdates();
        }

        protected virtual void Init() { }

        protected virtual void SubscribeUpdates() => Button.onClick.AddListener(OnPressed);

        protected virtual void UnsubscribeUpdates() => Button.onClick.RemoveListener(OnPressed);

        protected virtual void OnPressed() { }

        protected void Enable() => Button.interactable = true;

        protected void Disable() => Button.interactable = false;
    }
}
