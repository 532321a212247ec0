/*
 * Renders one connection as a pooled UI block: event icons, a condition shown as left operand,
 * operator and right operand between brackets, and a grid of command icon blocks. Init must come
 * before UpdateModel, because UpdateModel draws through the icons provider and blocks builder it
 * stores. Both buttons route clicks to the callback set by Subscribe, and only a single short
 * touch that is not a swipe fires it. Command block views are reused across updates, so one view
 * can be refreshed for models with different command counts.
 */
using System;
using System.Collections.Generic;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.StateMachine.HSM.Utilities;
using BRAMENEX.IconsService;
using BRAMENEX.LogService;
using CR.PoolService;
using Lean.Touch;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public sealed class ConnectionScreenView : MonoBehaviour, IPoolElement<ConnectionScreenView>
    {
        /// <summary>
        /// UpdateModel rebuilds this rect's layout, and ConnectionScreenBuilder reads its size and
        /// lossy scale to detect overlap with nodes.
        /// </summary>
        [field: SerializeField]
        public RectTransform Rect { get; private set; }
        
        [SerializeField] 
        private IconsBlockView _eventIcons;

        [SerializeField] 
        private Button _topLineButton;

        [SerializeField] 
        private Button _contentButton;

        [SerializeField] 
        private RectTransform _commandsParent;
        
        [SerializeField]
        private GridLayoutGroup _commandsGrid;

        [Header("Condition")] 
        [SerializeField]
        private GameObject _leftBracket;
        [SerializeField]
        private GameObject _rightBracket;
        [SerializeField]
        private GameObject _leftParam;
        [SerializeField]
        private GameObject _leftValue;
        [SerializeField]
        private GameObject _operation;
        [SerializeField]
        private GameObject _rightParam;
        [SerializeField]
        private GameObject _rightValue;
        [SerializeField]
        private Image _leftParamModuleImage;
        [SerializeField]
        private Image _leftParamVariableImage;
        [SerializeField]
        private TMP_Text _leftParamValueText;
        [SerializeField]
        private Image _operationImage;
        [SerializeField]
        private Image _rightParamModuleImage;
        [SerializeField]
        private Image _rightParamVariableImage;
        [SerializeField]
        private TMP_Text _rightParamValueText;

        [Header("Settings")] 
        [SerializeField]
        private Color _customBorderColor;

        private IIconsProvider _iconsProvider;
        private IIconsBlocksBuilder _blocksBuilder;
        private Action _onScreenClick;
        
        /// <summary>
        /// Grows to the largest command count seen and never shrinks. Views beyond the current
        /// count are hidden, not released.
        /// </summary>
        private readonly List<IconsBlockView> _commandViews = new List<IconsBlockView>();

        /// <summary>
        /// Listeners are added once per component lifetime. Per-use behaviour changes only through
        /// the callback swapped by Subscribe and Unsubscribe.
        /// </summary>
        private void Start()
        {
            _topLineButton.onClick.AddListener(OnScreenClick);
            _contentButton.onClick.AddListener(OnScreenClick);
        }

        private void OnDestroy()
        {
            _topLineButton.onClick.RemoveAllListeners();
            _contentButton.onClick.RemoveAllListeners();
        }

        public void Init(IIconsProvider iconsProvider, IIconsBlocksBuilder blocksBuilder)
        {
            _iconsProvider = iconsProvider;
            _blocksBuilder = blocksBuilder;
        }

        public void Subscribe(Action onScreenClick)
        {
            _onScreenClick = onScreenClick;
        }

        public void Unsubscribe()
        {
            _onScreenClick = default;
        }

        /// <summary>
        /// The pool is not stored here; ConnectionScreenBuilder returns screens to the pool itself.
        /// </summary>
        public void SetPool(IGameObjectPool<ConnectionScreenView> pool) { }

        public void UpdateModel(ConnectionModel model)
        {
            var (eventGroupName, eventName) = NameHelper.Split(model.EventName);
            _blocksBuilder.InitializeEvent(eventGroupName, eventName, _eventIcons, false);
            InitializeCondition(model);

            //commands:
            _commandsGrid.constraint = model.Commands.Count < 3 ? GridLayoutGroup.Constraint.Flexible : GridLayoutGroup.Constraint.FixedColumnCount;
            // Fewer than three commands use a flexible layout. From three on, the grid is fixed at
            // three columns, so five commands fill a row of three and a row of two.
            _commandsGrid.constraintCount = 3;
            var i = 0;
            for (; i < model.Commands.Count; i++)
            {
                var parsedCommand = model.Commands[i];
                IconsBlockView commandView;
                // A block is built only when the list is too short. Going from 2 to 4 commands
                // creates views 2 and 3; going back to 1 hides views 1 to 3.
                if (i >= _commandViews.Count)
                {
                    var newView = _blocksBuilder.GetForView(_commandsParent, parsedCommand);
                    _commandViews.Add(newView);
                }

                commandView = _commandViews[i];
                _blocksBuilder.InitializeCommand(parsedCommand, commandView);
                commandView.SetBorderColor(_customBorderColor);
                commandView.SetButtonState(false);
                commandView.Show();
            }
            
            for (; i < _commandViews.Count; i++)
            {
                var commandView = _commandViews[i];
                commandView.Hide();
            }

            // Rebuilds layout now so Rect reports the size of the new content immediately, rather
            // than after the next layout pass.
            LayoutRebuilder.ForceRebuildLayoutImmediate(Rect);
        }

        /// <summary>
        /// Expects exactly three tokens separated by single spaces. For "a.b &gt; 5", the left side
        /// has a dot and is shown as a module icon from NameHelper.GetModulePart plus a variable
        /// icon looked up by the full operand. The operator gets the icon for "&gt;", and "5" is
        /// shown as text. An empty condition hides all blocks; any other token count also hides
        /// them and logs an error.
        /// </summary>
        private void InitializeCondition(ConnectionModel model)
        {
            void DisableConditionBlocks()
            {
                _leftParam.SetActive(false);
                _leftValue.SetActive(false);
                _operation.SetActive(false);
                _rightParam.SetActive(false);
                _rightValue.SetActive(false);
                _leftBracket.SetActive(false);
                _rightBracket.SetActive(false);
            }

            var condition = model.Condition;
            if (condition.IsNullOrEmpty())
            {
                DisableConditionBlocks();
                return;
            }
            
            var parts = condition.Split(" ");
            if (parts.Length != 3)
            {
                LogService.Log<ConnectionScreenView>($"Can't parse condition. Should contains from 3 parts. Condition: `{condition}`", LogLevel.Error);
                DisableConditionBlocks();
                return;
            }

            var leftPart = parts[0];
            var operation = parts[1];
            var rightPart = parts[2];
            
            _leftBracket.SetActive(true);
            _rightBracket.SetActive(true);
            
            if (leftPart.Contains("."))
            {
                var module = NameHelper.GetModulePart(leftPart);
                _leftParam.SetActive(true);
                _leftValue.SetActive(false);
                _leftParamModuleImage.sprite = _iconsProvider.GetModuleIcon(module);
                _leftParamVariableImage.sprite = _iconsProvider.GetModuleIcon(leftPart);
            }
            else
            {
                _leftParam.SetActive(false);
                _leftValue.SetActive(true);
                _leftParamValueText.text = leftPart;
            }

            _operation.SetActive(true);
            _operationImage.sprite = _iconsProvider.Get(operation);

            if (rightPart.Contains("."))
            {
                var module = NameHelper.GetModulePart(rightPart);
                _rightParam.SetActive(true);
                _rightValue.SetActive(false);
                _rightParamModuleImage.sprite = _iconsProvider.GetModuleIcon(module);
                _rightParamVariableImage.sprite = _iconsProvider.GetModuleIcon(rightPart);
            }
            else
            {
                _rightParam.SetActive(false);
                _rightValue.SetActive(true);
                _rightParamValueText.text = rightPart;
            }
        }

        /// <summary>
        /// Ignores multi-touch and touches LeanTouch marks as Old or Swipe, so a long press or a
        /// swipe over the screen does not select the connection.
        /// </summary>
        private void OnScreenClick()
        {
            if (LeanTouch.Fingers.Count != 1)
                return;

            if (LeanTouch.Fingers[0].Old || LeanTouch.Fingers[0].Swipe)
                return;
            
            _onScreenClick?.Invoke();
        }
    }
}
