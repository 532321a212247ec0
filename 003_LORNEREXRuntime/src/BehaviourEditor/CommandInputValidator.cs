/*
 * Turns the text of a TMP input field into a decimal number that uses a comma as separator while
 * the user types, then tidies it up when the input is confirmed. UpdateInput changes dots to
 * commas, puts a zero before a leading comma, drops extra leading zeros and keeps only the first
 * comma. ConfirmInput removes a trailing comma.
 */
namespace LORNEREX.Runtime.BehaviourEditor
{
    public static class CommandInputValidator
    {
        public static void UpdateInput(TMPro.TMP_InputField input, string text)
        {
            if (input.text.Length < 1)
                return;
            input.text = text.Replace('.', ',');
            if(input.text[0] == ',')
            {
                input.text = "0" + input.text;
                input.stringPosition++;
            }
            // Drops leading zeros unless the zero sits just before the comma: "007,5" becomes
            // "7,5", while "0,5" stays as it is.
            while (input.text.Length > 1 && input.text[0] == '0' && input.text[1] != ',')
            {
                input.text = input.text.Remove(0,1);
            }
            string[] splitedParams = input.text.Split(',');
            // Commas after the first are removed and their pieces joined on: "1,2,3" becomes
            // "1,23".
            if(splitedParams.Length > 2)
            {
                input.text = $"{splitedParams[0]},{splitedParams[1]}";
                for (int i = 2; i < splitedParams.Length; i++)
                {
                    input.text += splitedParams[i];
                }
            }
        }

        public static void ConfirmInput(TMPro.TMP_InputField input)
        {
            if (input.text.Length < 1)
                return;
            if(input.text[input.text.Length -1] == ',')
            {
                input.text = input.text.Remove(input.text.Length - 1, 1);
            }
        }
    }
}
