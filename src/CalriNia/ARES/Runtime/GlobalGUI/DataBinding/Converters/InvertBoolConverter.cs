using System;
using Peppermint.DataBinding;

namespace CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Converters
{
    /// <summary>
    /// Binds a bool to its opposite, in both directions.
    /// </summary>
    public class InvertBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType) => !(value is bool b && b);

        public object ConvertBack(object value, Type targetType) => !(value is bool b && b);
    }
}
