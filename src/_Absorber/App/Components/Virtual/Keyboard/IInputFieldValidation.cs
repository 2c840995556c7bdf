using System.Linq;

namespace _Absorber.App.Components.Virtual.Keyboard
{
    /// <summary>
    /// Checks typed input one character at a time; each implementation decides whether a character
    /// is allowed.
    /// </summary>
    public interface IInputFieldValidation
    {
        /// <param name="text">The full string the <seealso cref="IInputFieldValidation"/> is validating against</param>
        /// <param name="pos">the last position of the current pointer in the string</param>
        /// <param name="newText">The new character being added to the string.</param>
        /// <returns>True if the new character met the validation requirements</returns>
        bool Validate(string text, int pos, char newText);

        /// <param name="text">The full string the <seealso cref="IInputFieldValidation"/> is validating against</param>
        /// <param name="pos">the last position of the current pointer in the string</param>
        /// <param name="newText">The new string being added to the string.</param>
        /// <returns>True if the new string met the validation requirements</returns>
        public bool Validate(string text, int pos, string newText)
        {
            // Every character is checked against the same text and position, not against the text
            // as it grows. An empty string passes.
            var results = new bool[newText.Length];
            for (int i = 0; i < newText.Length; i++)
            {
                results[i] = Validate(text, pos, newText[i]);
            }
            return results.Count(x => x) == newText.Length;
        }
    }
}
