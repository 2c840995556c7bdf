/*
 * Bindable selection state for the compare tool. It holds the base and stacked element names and
 * the current selection mode. The two name setters raise change notifications through SetProperty.
 * Assigning SelectionMode does not notify for itself; it copies the mode's Mode value into
 * SelectionModeType, and that property raises the notification. ComparingSelectionViewModel
 * listens for that notification to reset comparing.
 */
using Peppermint.DataBinding;

namespace CalriNia.ARES.Systems.ObjectInteraction.CompareTool
{
    public class ComparingSelectionModel : BindableObject
    {
        private string _baseElementName;
        private string _stackedElementName;
        private ComparingSelectionType _selectionModeType;

        private BaseStackSelectionMode _selectionMode;

        public string BaseElementName
        {
            get => this._baseElementName;
            set => this.SetProperty<string>(ref this._baseElementName, value, "BaseElementName");
        }

        public string StackedElementName
        {
            get => this._stackedElementName;
            set => this.SetProperty<string>(ref this._stackedElementName, value, "StackedElementName");
        }

        public ComparingSelectionType SelectionModeType
        {
            get => _selectionModeType;
            // The private setter means this value can only change by assigning SelectionMode.
            private set => SetProperty(ref _selectionModeType, value, nameof(SelectionModeType));
        }

        public BaseStackSelectionMode SelectionMode
        {
            get => _selectionMode;
            // A null value throws here when reading Mode, and at that point the stored mode has
            // already been replaced.
            set
            {
                _selectionMode = value;
                SelectionModeType = _selectionMode.Mode;
            }
        }
    }
}
