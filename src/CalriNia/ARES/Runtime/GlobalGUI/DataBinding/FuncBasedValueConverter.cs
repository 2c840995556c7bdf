using System;
using Peppermint.DataBinding;

namespace CalriNia.ARES.Runtime.GlobalGUI.DataBinding
{
/* Clients can directly use the SpaceBindingUtility class to bind properties with conversions */
    public class FuncBasedValueConverter: IValueConverter {
        /// <summary>
        /// Either function may be null; the matching direction then returns null instead of
        /// converting.
        /// </summary>
        private readonly Func<object, Type, object> _convertFunc;
        private readonly Func<object, Type, object> _convertBackFunc;

        /* constructor to bind properties with conversions using lambda expressions / functions */
        public FuncBasedValueConverter(
            Func<object, Type, object> convertFunc,
            Func<object, Type, object> convertBackFunc = null
        ) {
            // Both stored as given; nothing is checked here.
            this._convertFunc = convertFunc;
            this._convertBackFunc = convertBackFunc;
        }

        /* method to convert data from the model to the viewModel */
        public object Convert(object value, Type targetType) {
            Func<object, Type, object> convertFunc = this._convertFunc;
            if (convertFunc == null)
                return null;
            return convertFunc(value, targetType);
        }

        /* method to convert data from the viewModel to the model */
        public object ConvertBack(object value, Type targetType) {
            Func<object, Type, object> convertBackFunc = this._convertBackFunc;
            // With no back function, two-way bindings write null to the source.
            if (convertBackFunc == null)
                return null;
            return convertBackFunc(value, targetType);
        }
    }

}
