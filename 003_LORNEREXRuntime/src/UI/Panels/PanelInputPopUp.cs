/*
 * Text input pop-up that fills its title and field from OpenModel, trims the starting value to the
 * length limit and sets per-character validation by input type before opening. Numeric input is
 * passed through CommandInputValidator as it changes, and float input gets one more pass on
 * confirm before the text goes to OnConfirm.
 */
using System;
using System.Text.RegularExpressions;
using LORNEREX.Runtime.BehaviourEditor;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Sounds;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace LORNEREX.Runtime.UI.Panels
{
	public sealed class PanelInputPopUp : Panel<PanelInputPopUp.OpenModel>
	{
		private const int DefaultCharacterLimit = 100;

		[SerializeField] private TMP_Text _title;
		[SerializeField] private TMP_InputField _input;
		[SerializeField] private TMP_Text _inputPlaceholder;
		[SerializeField] private Button _confirmButton;
		[SerializeField] private Button _closeButton;

		public override void Subscribe()
		{
			_confirmButton.onClick.AddListener(OnConfirmed);
			_closeButton.onClick.AddListener(OnCloseClick);
			_input.onValueChanged.AddListener(UpdateInput);
		}

		public override void Unsubscribe()
		{
			_confirmButton.onClick.RemoveListener(OnConfirmed);
			_closeButton.onClick.RemoveListener(OnCloseClick);
			_input.onValueChanged.RemoveListener(UpdateInput);
		}

		public override void Open()
		{
			_title.text = OpenData?.Title ?? string.Empty;
			var inputText = OpenData?.InputValue ?? string.Empty;
			// The limit defaults to 100 when no MaxLength is given; a longer starting value is
			// cut, so "abcdef" with MaxLength 4 becomes "abcd".
			var maxLength = OpenData?.MaxLength ?? DefaultCharacterLimit;
			if (inputText.Length > maxLength)
			{
				inputText = inputText[..maxLength];
			}

			_input.text = inputText;

			// The Custom content type keeps TMP from overriding the character validation chosen
			// below.
			_input.contentType = TMP_InputField.ContentType.Custom;
			_input.characterLimit = maxLength;

			// Each regex tests one typed character. Alphabet allows Latin, Cyrillic and CJK
			// letters, digits, space, underscore and hyphen; WholeNumbers allows digits;
			// FloatNumbers adds dot and comma. The null case occurs only without OpenData, because
			// ContentType defaults to Alphabet.
			switch (OpenData?.ContentType)
			{
				case InputType.Alphabet:
					_input.SetValidationRegex("[\\p{IsCJKUnifiedIdeographs}a-zA-Zа-яА-ЯёЁ0-9 _-]");
					_input.characterValidation = TMP_InputField.CharacterValidation.Regex;
					break;
				case InputType.WholeNumbers:
					_input.SetValidationRegex("[0-9]");
					_input.characterValidation = TMP_InputField.CharacterValidation.Regex;
					break;
				case InputType.FloatNumbers:
					_input.SetValidationRegex("[0-9.,]");
					_input.characterValidation = TMP_InputField.CharacterValidation.Regex;
					break;
				case null:
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			base.Open();
		}

		private void UpdateInput(string text)
		{
			if (OpenData is {ContentType: InputType.FloatNumbers or InputType.WholeNumbers})
			{
				CommandInputValidator.UpdateInput(_input, text);
			}
		}

		private void OnConfirmed()
		{
			// Only float input gets a final validation pass before the text is handed to
			// OnConfirm.
			if (OpenData is {ContentType: InputType.FloatNumbers})
				CommandInputValidator.ConfirmInput(_input);
			
			OpenData?.OnConfirm?.Invoke(_input.text);
			SoundService.PlayShotSound(SoundsID.UIButtonClick);
			Close();
		}

		private void OnCloseClick()
		{
			SoundService.PlayShotSound(SoundsID.UIButtonClose);
			Close();
		}

		public sealed class OpenModel
		{
			public string Title;
			public string InputValue;
			public Action<string> OnConfirm;
			/// <summary>
			/// Defaults to Alphabet when the opener leaves it unset.
			/// </summary>
			public InputType ContentType = InputType.Alphabet;
			public int? MaxLength;
		}

		public enum InputType
		{
			WholeNumbers,
			Alphabet,
			FloatNumbers,
		}
	}
}
