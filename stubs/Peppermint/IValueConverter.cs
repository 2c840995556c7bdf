// Stand-in for Peppermint Data Binding's Peppermint.DataBinding.IValueConverter: converts values between source and target of a binding.
using System;

namespace Peppermint.DataBinding
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType);
        object ConvertBack(object value, Type targetType);
    }
}
