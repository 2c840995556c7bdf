/*
 * Creates Peppermint Binding objects between two INotifyPropertyChanged objects and binds each one
 * to its source at once. The three methods differ only in conversion: none, a supplied
 * IValueConverter, or lambdas wrapped in a FuncBasedValueConverter.
 */
using System;
using Peppermint.DataBinding;

namespace CalriNia.ARES.Runtime.GlobalGUI.DataBinding
{
    public static class SpaceBindingUtility {
        /* method to bind properties without conversions */
        public static void BindIdenticalProperties(
            INotifyPropertyChanged source,
            string sourcePropertyName,
            INotifyPropertyChanged target,
            string targetPropertyName,
            Binding.BindingMode bindingMode
        ) {
            // The Binding is neither returned nor stored, so this class keeps no handle with which
            // to unbind it later.
            new Binding(sourcePropertyName, target, targetPropertyName, bindingMode).Bind(source);
        }

        /* method to bind properties with conversions using IValueConverter implementation */
        public static void BindPropertiesWithConversion(
            INotifyPropertyChanged source,
            string sourcePropertyName,
            INotifyPropertyChanged target,
            string targetPropertyName,
            Binding.BindingMode bindingMode,
            IValueConverter converter
        ) {
            new Binding(sourcePropertyName, target, targetPropertyName, bindingMode, Binding.ConversionMode.ValueConverter, converter).Bind(source);
        }

        /* method to bind properties with conversions using lambda expressions / functions */
        public static void BindPropertiesWithConversion(
            INotifyPropertyChanged source,
            string sourcePropertyName,
            INotifyPropertyChanged target,
            string targetPropertyName,
            Binding.BindingMode bindingMode,
            Func<object, Type, object> convertFunc,
            Func<object, Type, object> convertBackFunc = null
        ) {
            // If convertBackFunc is left null, FuncBasedValueConverter.ConvertBack returns null
            // for every value, so the back direction yields only null.
            new Binding(sourcePropertyName, target, targetPropertyName, bindingMode, Binding.ConversionMode.ValueConverter, new FuncBasedValueConverter(convertFunc, convertBackFunc)).Bind(source);
        }
    }
}
