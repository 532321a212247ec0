/*
 * View for a single command or event block, shown with one or two icons, an optional parameter
 * label, a coloured border whose thickness depends on the kind of block, and a selection
 * highlight. Init sets all of this in one call, so a block reused from the pool is fully reset
 * each time. Button clicks go to a single callback that is set with Subscribe and cleared with
 * Unsubscribe.
 */
using System;
using LORNEREX.Runtime.Extensions;
using CR.PoolService;
using JetBrains.Annotations;
using RuntimeNodeEditor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public class IconsBlockView : MonoBehaviour, IPoolElement<IconsBlockView>
    {
        /// <summary>
        /// Values from the last Init, kept only inside the block.
        /// </summary>
        private string ModuleName { get; set; }
        private string ValueName { get; set; }
        private string ParamValue { get; set; }
        private string FullName => ModuleName + "." + ValueName;
        
        /// <summary>
        /// Gets the chosen border thickness on all four sides in SetBorderType.
        /// </summary>
        [SerializeField] private RectTransform _blockRect;
        [SerializeField] private GameObject _oneIconLayout;
        [SerializeField] private GameObject _twoIconLayout;
        [SerializeField] private Image _border;
        [SerializeField] private Image _twoIconsSeparator;
        [SerializeField] private GameObject _selection;
        [SerializeField] private Image _moduleIcon;
        [SerializeField] private Image _rightIcon;
        [SerializeField] private Image _singleIcon;
        [SerializeField] private GameObject _paramBlock;
        [SerializeField] private TMP_Text _paramText;
        [SerializeField] private Button _button;
        
        [Header("Settings")]
        [SerializeField] private float _eventBorder;
        [SerializeField] private float _commonBorder;

        /// <summary>
        /// Holds one handler at a time, so Subscribe replaces any earlier handler instead of adding
        /// to it.
        /// </summary>
        private System.Action<IconsBlockView> _onClick;
        
        private void Start()
        {
            // The button listener is added once in Start and removed only in OnDestroy, so it
            // lasts through pooling; Unsubscribe clears just the callback.
            _button.onClick.AddListener(OnBlockClick);
        }

        private void OnDestroy()
        {
            _button.onClick.RemoveAllListeners();
        }

        public void Init(string moduleName, Sprite moduleIcon, string valueName, Sprite valueIcon, string param, 
            bool isEvent, Color borderColor)
        {
            ModuleName = moduleName;
            ValueName = valueName;
            ParamValue = param;

            // A null module icon picks the single-icon layout, which is what Entry and Exit blocks
            // get from IconsBlocksBuilder; otherwise both icons are shown.
            bool blockIsSingle = moduleIcon == null;

            _oneIconLayout.gameObject.SetActive(blockIsSingle);
            _twoIconLayout.gameObject.SetActive(!blockIsSingle);
            
            _moduleIcon.sprite = moduleIcon;
            
            // The right icon and the single icon both get the value sprite, and the layout chosen
            // above decides which one is visible. Both are hidden when there is no value sprite.
            _rightIcon.SetActive(valueIcon != null);
            _rightIcon.sprite = valueIcon;
            
            _singleIcon.SetActive(valueIcon != null);
            _singleIcon.sprite = valueIcon;

            _paramText.text = param;
            // The text is assigned even when the label is hidden for a null or empty parameter.
            _paramBlock.gameObject.SetActive(!param.IsNullOrEmpty());
            
            _border.color = borderColor;
            // Not every prefab has a separator, so it is null-checked.
            if(_twoIconsSeparator != null)
                _twoIconsSeparator.color = borderColor;
            
            // Selection is cleared on every Init, so a pooled block never brings back an old
            // highlight.
            SetSelectionState(false);
            SetBorderType(isEvent);
        }

        /// <summary>
        /// Changes only the outer border, not the separator colour set in Init.
        /// </summary>
        public void SetBorderColor(Color color)
        {
            _border.color = color;
        }
        
        private void SetBorderType(bool isEvent)
        {
            float borderType = isEvent ? _eventBorder : _commonBorder;
            _blockRect.Bottom(borderType);
            _blockRect.Top(borderType);
            _blockRect.Right(borderType);
            _blockRect.Left(borderType);
        }

        public void Subscribe(System.Action<IconsBlockView> onClick)
        {
            _onClick = onClick;
        }

        public void Unsubscribe()
        {
            _onClick = null;
        }

        public virtual void SetSelectionState(bool isSelected)
        {
            _selection.SetActive(isSelected);
        }

        public void SetButtonState(bool isInteractable)
        {
            _button.interactable = isInteractable;
            // Turning off both interactable and enabled stops the button both visually and in
            // input handling.
            _button.enabled = isInteractable;
        }
        
        private void OnBlockClick()
        {
            _onClick?.Invoke(this);
        }

        /// <summary>
        /// The pool reference is ignored; blocks go back through IconsBlocksBuilder.Release.
        /// </summary>
        void IPoolElement<IconsBlockView>.SetPool(IGameObjectPool<IconsBlockView> pool)
        {
        }
    }
}
