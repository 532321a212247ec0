/*
 * Tooltip popup that shows a title and body when its button is clicked and hides through a
 * full-screen blocker shared by all tooltips. The first tooltip to start creates the blocker. Each
 * started tooltip registers its Hide on the blocker's button, so one click there hides them all.
 * Visibility comes from the CanvasGroup alpha, not from the object's active state.
 */
using System;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using BRAMENEX.LogService;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace LORNEREX.Runtime.UI.Tooltips
{
    public class Tooltip : MonoBehaviour
    {
        [SerializeField] protected Button _activationButton;

        [SerializeField] private GameObject _blockerPrototype;
        [SerializeField] private CanvasGroup _group;
        [SerializeField] private TMP_Text _title;
        [SerializeField] private TMP_Text _body;
        
        [Inject] private readonly ISoundService _soundService;
        
        /// <summary>
        /// Static, so one blocker canvas and its close button serve every Tooltip and every
        /// subclass.
        /// </summary>
        private static Canvas _blockerInstance;

        private static Button _closeButton;

        private bool _wasTextChanged;

        public event Action OnOpened;
        public event Action OnClosed;

        private void Start()
        {
            _activationButton.onClick.AddListener(OnTooltipClick);
            
            gameObject.SetActive(true);

            if (_blockerInstance == null)
            {
                GameObject blockInstance = Instantiate(_blockerPrototype);
                blockInstance.RemoveCloneFromName();
                blockInstance.SetActive(true);
                
                _blockerInstance = blockInstance.GetComponent<Canvas>();
                _closeButton = blockInstance.GetComponent<Button>();
            }
            
            _closeButton.onClick.AddListener(Hide);
            
            // Starts hidden: alpha 0, blocker off, and OnClosed raised.
            Hide();
        }

        private void OnDestroy()
        {
            _activationButton.onClick.RemoveAllListeners();
            // Removes only this tooltip's Hide from the shared close button, so the other tooltips
            // keep theirs.
            _closeButton.onClick.RemoveListener(Hide);
        }

        public void Init(string title, string body)
        {
            _title.text = title;
            _body.text = body;
            
            _wasTextChanged = true;
        }

        private void OnTooltipClick()
        {
            // An empty body is treated as uninitialised, so the click is logged as an error and
            // ignored.
            if (_body.text.IsNullOrEmpty())
            {
                LogService.Log<Tooltip>("Can't show tooltip. Text is empty. Probably you forgot to initialize tooltip.", LogLevel.Error);
                return;
            }

            Show();

            // The layout is rebuilt after Show, once Init has set text, so it fits that text.
            if (_wasTextChanged)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
            }
        }

        public virtual void Show()
        {
            _soundService.PlayShotSound(SoundsID.UIButtonHover);
            _group.alpha = 1f;
            
            // Unity's null check also covers a blocker that has been destroyed.
            if (_blockerInstance != null) _blockerInstance.enabled = true;
            
            OnOpened?.Invoke();
        }

        public void Hide()
        {
            _group.alpha = 0f;

            if (_blockerInstance != null)
            {
                _blockerInstance.enabled = false;
            }

            OnClosed?.Invoke();
        }
    }
}
