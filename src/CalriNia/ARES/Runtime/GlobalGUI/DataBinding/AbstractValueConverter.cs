using System;
using Peppermint.DataBinding;
using UnityEngine;

namespace CalriNia.ARES.Runtime.GlobalGUI.DataBinding
{
/* Clients can directly use this class to convert data in their own way */
    public abstract class AbstractValueConverter: MonoBehaviour, IValueConverter {
        /* method to convert data from the model to the viewModel */
        public abstract object Convert(object value, Type targetType);

        /* method to convert data from the viewModel to the model */
        public abstract object ConvertBack(object value, Type targetType);
    }
}
