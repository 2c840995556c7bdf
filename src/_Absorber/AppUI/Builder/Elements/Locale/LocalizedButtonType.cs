/*
 * Lists the localized button kinds: generic, cancel and confirm.
 */
namespace _Absorber.AppUI.Builder.Elements.Locale
{
    public enum LocalizedButtonType
    {
        Generic,
        Cancel,
        Confirm,
    }
}
