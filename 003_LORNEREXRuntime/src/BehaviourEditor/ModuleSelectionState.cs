/*
 * Drives one picker panel of the behaviour editor that switches among three child panels. A grid
 * of variant buttons is for choosing, a completed view shows the chosen variant, and an
 * unavailable view appears when nothing can be chosen. Init takes the variants and the current
 * choice, fills or reuses buttons and opens the matching panel. Pressing a grid button records
 * that variant in CurrentVariant, shows its text and icon, switches to the completed panel and
 * then calls the onComplete callback, while the completed panel's button reopens the grid. Buttons
 * are kept in the same order as the variant list, which is how a pressed button is mapped back to
 * its variant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public sealed class ModuleSelectionState : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _rect;

        [Header("Selection State")]
        [SerializeField]
        private GameObject _selectionState;

        [SerializeField]
        private TMP_Text _selectionHeader;

        [SerializeField]
        private SelectionVariantButton _variantButtonPrototype;

        [Header("Completed State")]
        [SerializeField]
        private GameObject _completedState;

        [SerializeField]
        private TMP_Text _completedHeader;

        [SerializeField]
        private Sprite _defaultBulletSprite;

        [SerializeField]
        private Image _selectedVariantIcon;

        [SerializeField]
        private TMP_Text _selectedVariantText;

        [SerializeField]
        private Button _completedButton;

        [Header("Unavailable State")]
        [SerializeField]
        private GameObject _unavailableState;

        [SerializeField]
        private TMP_Text _unavailableHeader;

        [Inject]
        private readonly ISoundService _soundService;

        /// <summary>
        /// Copy of the variants from the last Init. Index i matches _variantButtons[i] for every
        /// shown button.
        /// </summary>
        private          List<(string variant, string text, Sprite icon)> _variants;
        /// <summary>
        /// Only ever grows. Buttons beyond the current variant count are hidden and reused by later
        /// Init calls.
        /// </summary>
        private readonly List<SelectionVariantButton>                     _variantButtons = new List<SelectionVariantButton>();

        private Action _onComplete;

        public  string CurrentVariant { get; private set; }

        private void Awake()
        {
            // The prototype serves only as a template and stays hidden. Clones are placed under
            // the same parent.
            _variantButtonPrototype.Hide();

            _completedButton.onClick.AddListener(OnCompletedButtonClick);
        }

        private void OnDestroy()
        {
            // Unsubscribes from each created button, matching the subscription made in
            // CreateNewVariant.
            foreach (var variantButton in _variantButtons)
            {
                variantButton.Pressed -= OnGridButtonClick;
            }

            _completedButton.onClick.RemoveAllListeners();
        }

        public void Init(string header, IEnumerable<(string variant, string text, Sprite icon)> variants,
                         string currentVariant, string translatedCurrentVariant, Sprite currentVariantIcon, Action onComplete)
        {
            // ToList takes a snapshot, so later changes to the source sequence cannot shift the
            // index mapping.
            _variants   = variants.ToList();
            _onComplete = onComplete;

            _selectionHeader.text        = header;
            _completedHeader.text        = header;
            _unavailableHeader.text      = header;

            CurrentVariant               = currentVariant;
            _selectedVariantText.text    = translatedCurrentVariant;
            // A null icon falls back to the default bullet sprite, here and when a variant is
            // pressed.
            _selectedVariantIcon.sprite  = currentVariantIcon == null ? _defaultBulletSprite : currentVariantIcon;

            var i            = 0;
            var hasAnyButton = false;

            foreach (var (variant, text, icon) in _variants)
            {
                // Creates buttons only when the list is short. With 5 existing buttons and 3
                // variants, buttons 0-2 are filled and shown, and the loop below hides 3-4.
                if (_variantButtons.Count <= i)
                {
                    CreateNewVariant();
                }

                var variantButton = _variantButtons[i];
                variantButton.Init(text, icon);
                variantButton.Show();

                i++;
                hasAnyButton = true;
            }

            for (; i < _variantButtons.Count; i++)
            {
                _variantButtons[i].Hide();
            }

            // An empty variant list shows the unavailable panel even if a current variant was
            // passed.
            if (!hasAnyButton)
            {
                SetUnavailableState();
                return;
            }

            // A preset current variant opens directly on the completed panel. Otherwise the grid
            // is shown for choosing.
            if (!currentVariant.IsNullOrEmpty())
            {
                SetCompletedState();
                return;
            }

            SetSelectingState();
        }

        /// <summary>
        /// Changes only the stored variant and its text. The icon and the open panel stay as they
        /// were.
        /// </summary>
        public void SetCurrentVariant(string variant, string translatedVariant)
        {
            CurrentVariant            = variant;
            _selectedVariantText.text = translatedVariant;
        }

        private void CreateNewVariant()
        {
            var variantButton = Instantiate(_variantButtonPrototype, _variantButtonPrototype.transform.parent);
            _variantButtons.Add(variantButton);

            variantButton.Pressed += OnGridButtonClick;
        }

        private void CloseAllStates()
        {
            _selectionState   .SetActive(false);
            _completedState   .SetActive(false);
            _unavailableState .SetActive(false);
        }

        private void SetSelectingState()
        {
            CloseAllStates();
            _selectionState.SetActive(true);

            // Forces the layout under _rect to recalculate at once, so the new panel is sized
            // correctly in the same frame rather than after the next layout pass.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_rect);
        }

        private void SetCompletedState()
        {
            CloseAllStates();
            _completedState.SetActive(true);

            LayoutRebuilder.ForceRebuildLayoutImmediate(_rect);
        }

        public void SetUnavailableState()
        {
            CloseAllStates();
            _unavailableState.SetActive(true);

            LayoutRebuilder.ForceRebuildLayoutImmediate(_rect);
        }

        private void OnCompletedButtonClick()
        {
            _soundService.PlayShotSound(SoundsID.UIButtonClick);

            SetSelectingState();
        }

        private void OnGridButtonClick(SelectionVariantButton variant)
        {
            _soundService.PlayShotSound(SoundsID.UIButtonClick);

            var variantIndex = _variantButtons.FindIndex(obj => obj == variant);

            // The button's position in _variantButtons is the index into _variants, as set up by
            // Init.
            CurrentVariant           = _variants[variantIndex].variant;
            _selectedVariantText.text = _variants[variantIndex].text;

            var icon = _variants[variantIndex].icon;
            _selectedVariantIcon.sprite = icon == null ? _defaultBulletSprite : icon;

            SetCompletedState();

            // Invoked last, so the callback can read the updated CurrentVariant and finds the
            // completed panel already open.
            _onComplete?.Invoke();
        }
    }
}
