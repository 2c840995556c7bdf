/*
 * A selection widget that is initialized with pointer input handlers and optional callbacks, can
 * be enabled or disabled, and is destroyed explicitly.
 */
using System;
using Microsoft.MixedReality.Toolkit.Utilities;

namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService
{
    public interface ISelectionWidget
    {
        /// <summary>
        /// All three callbacks default to null, so a widget can be initialized without any of them.
        /// </summary>
        void Initialize(InputService.ICalriNiaInteractionPointerInputHandler[] inputHandlers,
                        Action<BaseSelectionWidget, SelectionEventArgs> updatePreview = null,
                        Action<BaseSelectionWidget, SelectionEventArgs> applySelection = null,
                        Action<BaseSelectionWidget> clearPreview = null);
        void DestroyWidget();
        void SetEnabled(bool enable);
    }
}
