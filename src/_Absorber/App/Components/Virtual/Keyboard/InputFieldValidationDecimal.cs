/*
 * Rejects a decimal point when the text already contains one; every other character is accepted,
 * and the position is ignored.
 */
using System.Text.RegularExpressions;

namespace _Absorber.App.Components.Virtual.Keyboard
{
    public class InputFieldValidationDecimal : IInputFieldValidation
    {
        private const string DOTPattern = "\\.";
        private const char DOTChar = '.';
 
        public bool Validate(string text, int pos, char newText)
        {
            return newText != DOTChar || !Regex.IsMatch(text, DOTPattern);
        }
    }
}
