/*
 * Kinds of keyboard key: a plain character or one of six special keys.
 */
namespace CalriNia.ARES.Systems.Keyboards
{
    public enum KeyType
    {
        Character,
        Backspace,
        Enter,
        Space,
        Shift,
        Emoji,
        AdditionalSymbols
    }
}
