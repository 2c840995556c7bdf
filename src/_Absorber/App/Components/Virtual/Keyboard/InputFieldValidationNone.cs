/*
 * Accepts every character at any position, so text checked with it is never rejected.
 */
namespace _Absorber.App.Components.Virtual.Keyboard
{
    public class InputFieldValidationNone : IInputFieldValidation
    {
        public bool Validate(string text, int pos, char newText)
        {
            return true;
        }
    }
}
