using System.Text.RegularExpressions;
using TMPro;

namespace LORNEREX.Runtime.Extensions
{
    public static class TMPExtensions
    {
        /// <summary>
        /// Selects the option with this text; the value stays when no option has it.
        /// </summary>
        public static void SetVariant(this TMP_Dropdown dropdown, string variant)
        {
            int index = dropdown.options.FindIndex(option => option.text == variant);
            if (index >= 0)
            {
                dropdown.value = index;
            }
        }

        public static string GetCurrentValue(this TMP_Dropdown dropdown) => dropdown.options[dropdown.value].text;

        /// <summary>
        /// Each typed character is kept only if it matches the pattern; used with
        /// CharacterValidation.Regex.
        /// </summary>
        public static void SetValidationRegex(this TMP_InputField input, string pattern)
        {
            var regex = new Regex(pattern);
            input.onValidateInput = (text, index, character) => regex.IsMatch(character.ToString()) ? character : '\0';
        }
    }
}
