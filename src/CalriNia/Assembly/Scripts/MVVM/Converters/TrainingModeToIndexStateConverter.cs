/*
 * Converts an AssemblyUiMode into the tab-header index to select, with IsSelected always true:
 * None gives -1, Admin 0, TimeMarkers 1 and Training 2. Any other value logs an error and falls
 * back to -1. The conversion is one-way, and ConvertBack only logs and returns null.
 */
using CalriNia.ARES.Runtime.GlobalGUI.DataBinding;
using CalriNia.ARES.Systems.Hierarchy;
using CalriNia.Assembly.Scripts.DataBinding.MVVM;
using System;
using UnityEngine;

namespace CalriNia.Assembly.Scripts.MVVM.Converters
{
    public class TrainingModeToIndexStateConverter : AbstractValueConverter
    {
        public override object Convert(object value, Type targetType)
        {
            // The value must be a boxed AssemblyUiMode for this unboxing cast to succeed.
            AssemblyUiMode mode = (AssemblyUiMode)value;
            switch (mode)
            {
                case AssemblyUiMode.None:
                    return new TabHeaderIndexStatePair()
                    {
                        Index = -1,
                        IsSelected = true,
                    };
                case AssemblyUiMode.Admin:
                    return new TabHeaderIndexStatePair()
                    {
                        Index = 0,
                        IsSelected = true,
                    };
                case AssemblyUiMode.TimeMarkers:
                    return new TabHeaderIndexStatePair()
                    {
                        Index = 1,
                        IsSelected = true,
                    };
                case AssemblyUiMode.Training:
                    return new TabHeaderIndexStatePair()
                    {
                        Index = 2,
                        IsSelected = true,
                    };
                // Unknown enum values fall back to the same index as None, -1, after logging.
                default:
                    Debug.LogError("Unexpected AppMode Enum value in TrainingModeToIndexStateConverter!", this);
                    return new TabHeaderIndexStatePair()
                    {
                        Index = -1,
                        IsSelected = true,
                    };
            }
        }

        /// <summary>
        /// Binding back from a tab index is not supported; callers receive null.
        /// </summary>
        public override object ConvertBack(object value, Type targetType)
        {
            Debug.LogError("ConvertBack is not needed and not implemented for this converter, but was still used!");
            return null;
        }
    }
}
