/*
 * Bindable selection state for stacking: the names of the base element and the stacked element,
 * plus the current selection mode, kept both as a mode object and as its type.
 */
using Peppermint.DataBinding;

namespace CalriNia.ARES.Systems.ObjectInteraction.StackTool
{
    public class StackingSelectionModel : BindableObject
    {
        private string _baseElementName;
        public string BaseElementName
        {
            get => _baseElementName;
            set => SetProperty(ref _baseElementName, value);
        }

        private string _stackedElementName;
        public string StackedElementName
        {
            get => _stackedElementName;
            set => SetProperty(ref _stackedElementName, value);
        }

        private StackSelectionType _selectionModeType;
        public StackSelectionType SelectionModeType
        {
            get => _selectionModeType;
            private set
            {
                SetProperty(ref _selectionModeType, value);
            }
        }

        private BaseStackSelectionMode _selectionMode;
        /// <summary>
        /// Assigning the mode object is the only way to change SelectionModeType. A null value
        /// throws because Mode is read immediately, and the object is stored first so listeners of
        /// the type change can already read it.
        /// </summary>
        public BaseStackSelectionMode SelectionMode
        {
            get => _selectionMode;
            set
            {
                _selectionMode = value;

                SelectionModeType = _selectionMode.Mode;
            }
        }
    }
}
