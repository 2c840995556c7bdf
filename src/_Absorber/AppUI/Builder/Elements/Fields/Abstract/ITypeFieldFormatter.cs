/*
 * Converts a field's typed value to and from its string form.
 */
namespace _Absorber.AppUI.Builder.Elements.Fields.Abstract
{
    public interface ITypeFieldFormatter<TFieldType>
    {
        TFieldType StringToValue(string value);
        string     ValueToString(TFieldType value);
    }
}
