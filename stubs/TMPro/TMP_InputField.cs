// Stand-in for TextMesh Pro: TMP_InputField (text, events, validation of typed characters) and TMP_InputValidator. Not the real library.
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_InputValidator : ScriptableObject
    {
        /// <summary>Inserts ch into text at pos itself when it is valid; returns 0 to reject it.</summary>
        public abstract char Validate(ref string text, ref int pos, char ch);
    }

    /// <summary>
    /// Text input. Assigning text does not validate (only typed characters are). Stand-in-only API:
    /// SimulateTyping(string) types characters one by one at stringPosition (focusing the field first), each going
    /// through onValidateInput / characterValidation / characterLimit and raising onValueChanged when accepted;
    /// '\b' deletes before the caret, '\n' on a single-line field submits. SimulateSubmit() presses Enter.
    /// </summary>
    public class TMP_InputField : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum CharacterValidation { None, Digit, Integer, Decimal, Alphanumeric, Name, Regex, EmailAddress, CustomValidator }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }

        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }

        private const string EmailSpecialCharacters = "!#$%&'*+-/=?^_`{|}~";

        private string m_Text = string.Empty;
        private int m_StringPosition;
        private int m_CharacterLimit;
        private ContentType m_ContentType = ContentType.Standard;
        private CharacterValidation m_CharacterValidation = CharacterValidation.None;
        private LineType m_LineType = LineType.SingleLine;
        private InputType m_InputType = InputType.Standard;

        public TMP_Text textComponent { get; set; }
        public Graphic placeholder { get; set; }
        public RectTransform textViewport { get; set; }
        public TMP_InputValidator inputValidator { get; set; }
        /// <summary>Pattern each typed character must match when characterValidation is Regex.</summary>
        public string regexValue { get; set; }
        public OnValidateInput onValidateInput { get; set; }
        public bool readOnly { get; set; }
        public bool richText { get; set; } = true;
        public char asteriskChar { get; set; } = '*';
        public bool isFocused { get; private set; }

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public SelectionEvent onSelect { get; set; } = new SelectionEvent();
        public SelectionEvent onDeselect { get; set; } = new SelectionEvent();

        public string text { get => m_Text; set => SetText(value, true); }
        public void SetTextWithoutNotify(string input) => SetText(input, false);

        private void SetText(string value, bool sendCallback)
        {
            // The real TMP_InputField, on assignment, also removes line breaks from a single-line
            // field and cuts the text to characterLimit; this stub only drops '\0' characters.
            value = (value ?? string.Empty).Replace("\0", string.Empty);
            if (m_Text == value) return;
            m_Text = value;
            if (m_StringPosition > m_Text.Length) m_StringPosition = m_Text.Length;
            UpdateLabel();
            if (sendCallback) onValueChanged.Invoke(m_Text);
        }

        /// <summary>Caret index in the string, kept within 0..text.Length.</summary>
        public int stringPosition { get => m_StringPosition; set => m_StringPosition = Mathf.Clamp(value, 0, m_Text.Length); }
        /// <summary>
        /// In TextMesh Pro, caretPosition counts displayed characters and can differ from
        /// stringPosition when the text holds rich-text tags; this stub treats both as the same
        /// string index.
        /// </summary>
        public int caretPosition { get => stringPosition; set => stringPosition = value; }

        public int characterLimit { get => m_CharacterLimit; set => m_CharacterLimit = Math.Max(0, value); }
        public bool multiLine => m_LineType != LineType.SingleLine;

        /// <summary>Setting a preset applies its line type, input type and validation; Custom keeps the current ones.</summary>
        public ContentType contentType
        {
            get => m_ContentType;
            set
            {
                m_ContentType = value;
                switch (value)
                {
                    case ContentType.Standard: m_InputType = InputType.Standard; m_CharacterValidation = CharacterValidation.None; break;
                    case ContentType.Autocorrected: m_InputType = InputType.AutoCorrect; m_CharacterValidation = CharacterValidation.None; break;
                    case ContentType.IntegerNumber: Preset(InputType.Standard, CharacterValidation.Integer); break;
                    case ContentType.DecimalNumber: Preset(InputType.Standard, CharacterValidation.Decimal); break;
                    case ContentType.Alphanumeric: Preset(InputType.Standard, CharacterValidation.Alphanumeric); break;
                    case ContentType.Name: Preset(InputType.Standard, CharacterValidation.Name); break;
                    case ContentType.EmailAddress: Preset(InputType.Standard, CharacterValidation.EmailAddress); break;
                    case ContentType.Password: Preset(InputType.Password, CharacterValidation.None); break;
                    case ContentType.Pin: Preset(InputType.Password, CharacterValidation.Digit); break;
                }
                UpdateLabel();
            }
        }

        private void Preset(InputType inputType, CharacterValidation validation)
        {
            m_LineType = LineType.SingleLine;
            m_InputType = inputType;
            m_CharacterValidation = validation;
        }

        public CharacterValidation characterValidation { get => m_CharacterValidation; set { m_CharacterValidation = value; m_ContentType = ContentType.Custom; } }
        public LineType lineType { get => m_LineType; set { m_LineType = value; m_ContentType = ContentType.Custom; } }
        public InputType inputType { get => m_InputType; set { m_InputType = value; m_ContentType = ContentType.Custom; UpdateLabel(); } }

        /// <summary>Shows the text (asterisks for passwords) in textComponent, and the placeholder while empty.</summary>
        private void UpdateLabel()
        {
            if (textComponent != null)
                textComponent.text = m_InputType == InputType.Password ? new string(asteriskChar, m_Text.Length) : m_Text;
            if (placeholder != null) placeholder.enabled = m_Text.Length == 0;
        }

        public void ActivateInputField()
        {
            // The real field starts editing on its next LateUpdate and by default selects all text
            // on focus; here isFocused turns true at once and the caret goes to the end with no
            // selection.
            if (!IsActive() || !IsInteractable() || isFocused) return;
            isFocused = true;
            m_StringPosition = m_Text.Length;
        }

        /// <summary>Leaves edit mode and raises onEndEdit (only when it was focused).</summary>
        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!isFocused) return;
            isFocused = false;
            onEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            onSelect.Invoke(m_Text);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
            onDeselect.Invoke(m_Text);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            ActivateInputField();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            if (!isFocused) ActivateInputField();
        }

        protected override void OnDisable() { isFocused = false; base.OnDisable(); }

        /// <summary>Stand-in: types each character as a user would (see the class summary).</summary>
        public void SimulateTyping(string input)
        {
            if (string.IsNullOrEmpty(input) || !IsActive() || !IsInteractable() || readOnly) return;
            if (!isFocused) { Select(); ActivateInputField(); }
            foreach (var raw in input)
            {
                if (!isFocused) return;
                if (raw == '\b')
                {
                    if (m_StringPosition == 0) continue;
                    int at = m_StringPosition - 1;
                    m_Text = m_Text.Remove(at, 1);
                    m_StringPosition = at;
                    UpdateLabel();
                    onValueChanged.Invoke(m_Text);
                    continue;
                }
                if ((raw == '\n' || raw == '\r') && m_LineType != LineType.MultiLineNewline)
                {
                    SimulateSubmit();
                    return;
                }
                if (m_CharacterLimit > 0 && m_Text.Length >= m_CharacterLimit) continue;

                char ch = raw;
                if (onValidateInput != null) ch = onValidateInput(m_Text, m_StringPosition, ch);
                else if (m_CharacterValidation == CharacterValidation.CustomValidator)
                {
                    if (inputValidator == null) continue;
                    string t = m_Text; int pos = m_StringPosition;
                    if (inputValidator.Validate(ref t, ref pos, ch) == 0) continue;
                    m_Text = t ?? string.Empty;
                    m_StringPosition = Mathf.Clamp(pos, 0, m_Text.Length);
                    UpdateLabel();
                    onValueChanged.Invoke(m_Text);
                    continue;
                }
                else if (m_CharacterValidation != CharacterValidation.None) ch = Validate(m_Text, m_StringPosition, ch);
                if (ch == 0) continue;

                m_Text = m_Text.Insert(m_StringPosition, ch.ToString());
                m_StringPosition++;
                UpdateLabel();
                onValueChanged.Invoke(m_Text);
            }
        }

        /// <summary>Stand-in: Enter on a focused field: raises onSubmit, then leaves edit mode (onEndEdit).</summary>
        public void SimulateSubmit()
        {
            if (!isFocused) return;
            onSubmit.Invoke(m_Text);
            DeactivateInputField();
        }

        /// <summary>Checks one typed character against characterValidation; returns it (possibly re-cased) or 0 to reject.</summary>
        protected virtual char Validate(string text, int pos, char ch)
        {
            switch (m_CharacterValidation)
            {
                case CharacterValidation.Digit:
                    return ch >= '0' && ch <= '9' ? ch : '\0';
                case CharacterValidation.Integer:
                case CharacterValidation.Decimal:
                    if (ch >= '0' && ch <= '9') return ch;
                    if (ch == '-' && pos == 0 && text.IndexOf('-') < 0) return ch;
                    if ((ch == '.' || ch == ',') && m_CharacterValidation == CharacterValidation.Decimal && text.IndexOfAny(new[] { '.', ',' }) < 0) return ch;
                    return '\0';
                case CharacterValidation.Alphanumeric:
                    return (ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9') ? ch : '\0';
                case CharacterValidation.Name:
                {
                    char prev = pos > 0 ? text[pos - 1] : ' ';
                    if (char.IsLetter(ch))
                        return prev == ' ' || prev == '-' ? char.ToUpperInvariant(ch) : char.ToLowerInvariant(ch);
                    if ((ch == ' ' || ch == '\'' || ch == '-') && pos > 0 && prev != ' ' && prev != '\'' && prev != '-') return ch;
                    return '\0';
                }
                case CharacterValidation.EmailAddress:
                    if (char.IsLetterOrDigit(ch)) return ch;
                    if (ch == '@') return text.IndexOf('@') < 0 ? ch : '\0';
                    if (ch == '.') return pos > 0 && text[pos - 1] != '.' && (pos >= text.Length || text[pos] != '.') ? ch : '\0';
                    return EmailSpecialCharacters.IndexOf(ch) >= 0 ? ch : '\0';
                case CharacterValidation.Regex:
                    if (string.IsNullOrEmpty(regexValue)) return ch;
                    return Regex.IsMatch(ch.ToString(), regexValue) ? ch : '\0';
                default:
                    return ch;
            }
        }
    }
}
