/*
 * Supported languages; English is zero, the default of an unset field.
 */
namespace _Absorber.Core.Languages
{
    public enum Language
    {
        English,
        Hebrew
    }
}
