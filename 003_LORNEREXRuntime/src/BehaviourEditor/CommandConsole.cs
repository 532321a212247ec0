/*
 * Shows pseudo-code for whatever the behaviour editor has selected: a command node's event and
 * command, or a connection's event and its optional condition. Start subscribes the two handlers
 * and OnDestroy removes them. Both handlers turn names into text through the translator and switch
 * the console and its command line on or off. Each handler checks the other's selection, so
 * clearing one selection does not hide the console while the other still has something selected.
 */
using System;
using LORNEREX.Runtime.TranslatorService;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public class CommandConsole : MonoBehaviour
    {
        [SerializeField] private RectTransform _rect;
        [SerializeField] private TMP_Text _event;
        [SerializeField] private TMP_Text _command;
        [SerializeField] private ConnectionSelector _connectionSelector = null;
        [Inject] private readonly IEditorNodeSelectionController _selectionController = null;
        [Inject] private readonly IEditorConnectionsController _connectionController = null;
        [Inject] private readonly IActionVariantsProvider _variantsProvider = null;
        [Inject] private ITranslator _translator;

        private void Start()
        {
            _selectionController.OnCommandSelectionChanged += OnCommandSelected;
            _connectionSelector.OnConnectionSelected += OnConnectionSelected;
        }

        private void OnDestroy()
        {
            _selectionController.OnCommandSelectionChanged -= OnCommandSelected;
            _connectionSelector.OnConnectionSelected -= OnConnectionSelected;
        }

        /// <summary>
        /// Runs on every command selection change. `!node` uses Unity's object null check, so
        /// anything that is not a live CommandView counts as no command.
        /// </summary>
        private void OnCommandSelected()
        {
            var node = _selectionController.SelectedCommand as CommandView;
            if (!node)
            {
                // If no command is selected but a connection condition still is, the console is
                // left as it is for the connection readout.
                if (_connectionController.SelectedCondition == null)
                {
                    gameObject.SetActive(false);
                }

                return;
            }

            gameObject.SetActive(true);
            _command.gameObject.SetActive(true);

            (string module, string variantName) =
                NameHelper.Split(node.CommandModel.EventName);
            // Event names without a module prefix are looked up under "General".
            if (module == string.Empty)
            {
                module = "General";
            }

            _event.text = _translator.GetEventPseudoCode(module, variantName);
            _command.text = _translator.GetCommandPseudoCode(node.CommandModel.Data.Module,
                node.CommandModel.Data.Command,
                _variantsProvider.GetParameterType(node.CommandModel.Data.Module,
                    node.CommandModel.Data.Command), node.CommandModel.Data.Parameters);
            // The layout is rebuilt twice in a row so that sizes depending on freshly laid-out
            // children settle after the text changes.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_rect);
            LayoutRebuilder.ForceRebuildLayoutImmediate(_rect);
        }

        private void OnConnectionSelected(bool isSelected)
        {
            // A deselection hides the console outright only when no command is selected either;
            // otherwise the selected condition decides below.
            if (!isSelected && _selectionController.SelectedCommand == null)
            {
                gameObject.SetActive(false);
                return;
            }

            ConnectionModel connection = _connectionController.SelectedCondition;
            if (connection == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            (string module, string eventName) = NameHelper.Split(connection.EventName);
            if (module == string.Empty)
            {
                module = "General";
            }

            _event.text = _translator.GetEventPseudoCode(module, eventName);

            if (string.IsNullOrEmpty(connection.Condition))
            {
                _command.gameObject.SetActive(false);
            }
            else
            {
                // Split() with no arguments splits on whitespace, so "A.x > B.y" gives operand,
                // operator, operand. A double space adds an empty element, which makes the count
                // wrong.
                string[] elements = connection.Condition.Split();
                if (elements.Length != 3)
                {
                    // Any other token count, such as a two-token condition, throws instead of
                    // showing partial text.
                    throw new FormatException(
                        $"Condition must contains 3 operands (condition = {connection.Condition})");
                }

                (string operator1Module, string operator1Variant) = NameHelper.Split(elements[0]);
                (string operator2Module, string operator2Variant) = NameHelper.Split(elements[2]);
                _command.text = _translator.GetConditionPseudoCode(operator1Module, operator2Module,
                    operator1Variant, operator2Variant, elements[1]);
                _command.gameObject.SetActive(true);
            }

            LayoutRebuilder.ForceRebuildLayoutImmediate(_rect);
            LayoutRebuilder.ForceRebuildLayoutImmediate(_rect);
        }
    }
}
