/*
 * One parameter row that holds either a typed number or a module-and-variable pair chosen from two
 * dropdowns, with a toggle to switch between them. Init fills the module options, picks the mode
 * from the current value, wires the listeners and shows the matching controls. Module changes are
 * raised through ModuleChanged, and SetValueOptions fills the value dropdown. Unsubscribe removes
 * what Init added, so each Init needs a matching Unsubscribe or the handlers run twice.
 */
using System;
using System.Collections.Generic;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.TranslatorService;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public sealed class ParameterValueSelector : MonoBehaviour
    {
        [SerializeField] private Toggle _isValueInputToggle = null;
        [SerializeField] private TMP_Dropdown _moduleDropdown = null;
        [SerializeField] private TMP_Dropdown _valueDropdown = null;
        [SerializeField] private TMP_InputField _valueInput = null;
        [Inject] private readonly ISoundService _soundService = null;

        /// <summary>
        /// ModuleIndex and ValueIndex apply in variable mode and Value in number mode;
        /// IsNumberParameter tells which mode is active.
        /// </summary>
        public int ModuleIndex { get => _moduleDropdown.value; }
        public int ValueIndex { get => _valueDropdown.value; }
        public bool IsNumberParameter { get => _isValueInputToggle.isOn; }
        public string Value { get => _valueInput.text; }

        public event Action<ParameterValueSelector, int> ModuleChanged = null;

        public void Init(string currentVariant, List<TMP_Dropdown.OptionData> moduleOptions)
        {
            _moduleDropdown.options = moduleOptions;

            // A value without a dot, such as "12", is treated as a number; "Mod.var" is treated as
            // a module and variable reference.
            bool isValue = !currentVariant.Contains(".");
            _moduleDropdown.onValueChanged.AddListener(OnModuleChanged);
            _isValueInputToggle.onValueChanged.AddListener(OnModeChanged);
            // The toggle is set without notification, so Init does not play the selection sound.
            _isValueInputToggle.SetIsOnWithoutNotify(isValue);
            _valueInput.onValueChanged.AddListener(UpdateValue);
            _valueInput.onDeselect.AddListener(ConfirmValue);
            UpdateMode(isValue);

            if (isValue)
            {
                _valueInput.text = currentVariant;
                _moduleDropdown.value = 0;
                _valueDropdown.value = 0;
            }
            else
            {
                // In variable mode the hidden number field is given "0" as a default.
                _valueInput.text = "0";
                (string module, string variable) = NameHelper.Split(currentVariant);
                _moduleDropdown.SetVariant(module);
                // ModuleChanged is raised for the chosen module before the variable is selected in
                // the value dropdown.
                OnModuleChanged(_moduleDropdown.value);
                _valueDropdown.SetVariant(variable);
            }
        }

        public void SetValueOptions(List<TMP_Dropdown.OptionData> moduleOptions)
        {
            _valueDropdown.options = moduleOptions;
            // Setting new options always resets the selection to the first entry.
            _valueDropdown.value = 0;
        }

        public void Unsubscribe()
        {
            // RemoveAllListeners drops every runtime listener on these controls, not only the ones
            // Init added.
            _valueInput.onValueChanged.RemoveAllListeners();
            _valueInput.onDeselect.RemoveAllListeners();
            _isValueInputToggle.onValueChanged.RemoveAllListeners();
            _moduleDropdown.onValueChanged.RemoveAllListeners();
        }

        private void OnModuleChanged(int value)
        {
            ModuleChanged?.Invoke(this, value);
        }

        private void OnModeChanged(bool isValueMode)
        {
            // Only user toggles reach this point, since Init changes the toggle without
            // notification.
            _soundService.PlayShotSound(SoundsID.UnitSelect);
            UpdateMode(isValueMode);
        }

        private void UpdateMode(bool isValueMode)
        {
            _valueInput.gameObject.SetActive(isValueMode);

            bool wasActive = _moduleDropdown.gameObject.activeSelf;
            _moduleDropdown.gameObject.SetActive(!isValueMode);
            _valueDropdown.gameObject.SetActive(!isValueMode);
            // When ValueDropdown was active triggers OnValueChanged
            // This is required because by default dropdown fires OnValueChanged when 0 index is set. This code prevents double invoke.
            if (!wasActive && !isValueMode)
            {
                // Switching from number mode to the dropdowns raises ModuleChanged once for the
                // current module.
                OnModuleChanged(_moduleDropdown.value);
            }
        }

        private void UpdateValue(string text)
        {
            CommandInputValidator.UpdateInput(_valueInput, text);
        }

        private void ConfirmValue(string text)
        {
            CommandInputValidator.ConfirmInput(_valueInput);
        }
    }
}
