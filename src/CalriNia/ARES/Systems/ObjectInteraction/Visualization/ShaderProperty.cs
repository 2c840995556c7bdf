/*
 * Hierarchy property that holds a CAD shader visualization state for one tree node, defaulting to
 * Shaded. Setting Value writes the same state into every model child's ShaderProperty, and since
 * each child's setter does the same, the whole subtree is covered. Each node raises
 * OnPropertyChanged only when its own value changed. Serialization stores the state as a four-byte
 * Int32 from BitConverter.
 */
using System;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.VeldeLin.Definitions.Serialization;


using CalriNia.VeldeLin.Utilities.EnumUtils;

using CalriNia.Services.HierarchyService;

namespace CalriNia.ARES.Systems.ObjectInteraction.Visualization
{
    public class ShaderProperty : IHierarchyElementProperty<CADShaderVisualizedState>
    {
        private CADShaderVisualizedState _value;

        public event EventHandler<PropertyEventArgs> OnPropertyChanged;
        public CADShaderVisualizedState Value
        {
            get => _value; 
            set => SetValue(value);
        }

        public HierarchyTreeElement Reference { get; private set; }
        public bool IncludeChildren => true;
        public CADShaderVisualizedState DefaultValue => CADShaderVisualizedState.Shaded;
        public bool ValueIsDefaultValue => _value == DefaultValue;
        /// <summary>
        /// Both flags compare the current value with Shaded and are always equal.
        /// </summary>
        public bool HasDefaultValue => _value == DefaultValue;

        public void Init() { return; }

        public ShaderProperty(HierarchyTreeElement reference)
        {
            Reference = reference;
            _value = DefaultValue;
        }

        /// <summary>
        /// Children are written even when this node's value is unchanged. The event fires after the
        /// subtree is updated, so listeners see the children already set.
        /// </summary>
        private void SetValue(CADShaderVisualizedState value)
        {
            bool changed = _value != value;
            _value = value;
            if (IncludeChildren && Reference.ChildCount > 0)
            {
                foreach (var child in Reference.ModelChildren)
                {
                    Reference.HierarchyTree.GetHierarchyNode(child).GetProperty<ShaderProperty>().Value = value;
                }
            }

            if (changed)
            {
                OnPropertyChanged?.Invoke(this, new PropertyEventArgs(this, true));
            }
        }

        public void Destroy()
        {
            Reference = null;
            return;
        }


        /// <summary>
        /// BitConverter uses the machine's byte order, so the bytes only round-trip between
        /// platforms with the same endianness.
        /// </summary>
        public byte[] ValueToBytes(BinarySerializationProvider serializationProvider)
        {
            return BitConverter.GetBytes(Convert.ToInt32(Value));
        }

        /// <summary>
        /// Reads the first four bytes; an array shorter than four throws. Assigning through Value
        /// also updates the children and can raise the change event.
        /// </summary>
        public void SetValueFromBytes(BinarySerializationProvider serializationProvider, byte[] bytes, bool calledFromService = true)
        {
            int enumValue = BitConverter.ToInt32(bytes, 0);

            Value = enumValue.ToEnum<CADShaderVisualizedState>();
        }
    }
}
