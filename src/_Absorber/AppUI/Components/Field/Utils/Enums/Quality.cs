/*
 * Quality levels declared from Ultra down to Low, so Ultra is 0.
 */
namespace _Absorber.AppUI.Components.Field.Utils.Enums
{
    public enum Quality
    {
        Ultra,
        High,
        Medium,
        Low
    }
}
