/*
 * Two-way conversion between a data value and a UI value type, which must be a struct.
 */
namespace _Absorber.AppUI.Components.Field.Utils.UIDataConvertibles
{
    public interface IDataConvertible<TDataValue, TUIValue> 
        where TUIValue : struct
    {
        public TUIValue ApplyDataValue(TDataValue dataValue);
        public TDataValue ApplyUIValue(TDataValue dataValue);
    }
}
