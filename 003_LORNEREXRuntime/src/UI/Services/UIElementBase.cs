using UnityEngine;

namespace LORNEREX.Runtime.UI.Services
{
    /// <summary>
    /// Base of HUD elements shown and hidden through their canvas. Start runs Init and then
    /// SubscribeUpdates, after injection and after the creator has set the element up; OnDestroy
    /// undoes the subscriptions of a started element.
    /// </summary>
    public abstract class UIElementBase : MonoBehaviour
    {
        [SerializeField] protected Canvas _canvas;

        private bool _isSubscribed;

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

        public virtual void Show() => _canvas.enabled = true;

        public virtual void Hide() => _canvas.enabled = false;

        protected abstract void Init();

        protected abstract void SubscribeUpdates();

        protected abstract void UnsubscribeUpdates();
    }
}
