using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.Services.HierarchyService;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.HierarchyService
{
    /// <summary>
    /// Base EventArgs class what contains a HierarchyTree object. Used as a base for additional EventArgs or just for traversing.
    /// </summary>
    public class BaseTreeEventArgs : EventArgs
    {
        /// <summary>
        /// The root elements of the tree
        /// </summary>
        public readonly List<HierarchyTreeElement> Roots;

        public readonly HierarchyTree HierarchyTree;

        /// <summary>
        /// The arguments are stored by reference; the roots list isn't copied.
        /// </summary>
        public BaseTreeEventArgs(HierarchyTree tree, List<HierarchyTreeElement> roots)
        {
            HierarchyTree = tree;
            Roots = roots;
        }

        public override string ToString()
        {
            return $"Tree: {HierarchyTree}";
        }
    }

    public class CollapseEventArgs : EventArgs
    {
        public readonly bool Result;
        public readonly HierarchyTreeElement Element;

        public CollapseEventArgs(bool result, HierarchyTreeElement element)
        {
            Result = result;
            Element = element;
        }
    }

    /// <summary>
    /// Event args for the property changed event
    /// </summary>
    public class PropertyEventArgs : EventArgs
    {
        /// <summary>
        /// The changed property
        /// </summary>
        public readonly IHierarchyElementProperty Result;
        public readonly object[] AdditionalParameters;
        public readonly bool CalledFromService;

        /// <summary>
        /// calledFromService defaults to true, so callers that omit it are reported as service
        /// calls.
        /// </summary>
        public PropertyEventArgs(IHierarchyElementProperty result, bool calledFromService = true, params object[] additionalParameters)
        {
            Result = result;
            AdditionalParameters = additionalParameters;
            CalledFromService = calledFromService;
        }
    }

    /// <summary>
    /// Event args for the property changed event with multiple properties
    /// </summary>
    public class PropertyMultipleEventArgs : EventArgs
    {
        /// <summary>
        /// The changed properties
        /// </summary>
        public readonly List<PropertyEventArgs> ResultProperties;

        public readonly Type PropertyType;

        public readonly object[] AdditionalParameters;

        public PropertyMultipleEventArgs(List<PropertyEventArgs> resultProperties, Type propertyType, params object[] additionalParameters)
        {
            ResultProperties = resultProperties;
            PropertyType = propertyType;
            AdditionalParameters = additionalParameters;
        }
    }

    /// <summary>
    /// Derived from the parent. It becomes false when the parent's ElementActiveProperty turns
    /// false, or when the parent is itself in this class's inactive set. Changes are pushed down
    /// only through elements that are themselves active.
    /// </summary>
    public class AncestorActiveProperty : IHierarchyElementProperty<bool>, ISerializableHierarchyElementProperty
    {
        /// <summary>
        /// Event raised when the property is changed
        /// </summary>
        public event EventHandler<PropertyEventArgs> OnPropertyChanged;

        /// <summary>
        /// Reference to the visual part
        /// </summary>
        public HierarchyTreeElement Reference { get; private set; }

        public bool IncludeChildren => true;

        private bool _value;

        //Contains all the inactive elements of the hierarchy
        public static HashSet<HierarchyTreeElement> AllInactiveElements = new HashSet<HierarchyTreeElement>();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="reference">The reference ModelHierarchyTreeElement</param>
        public AncestorActiveProperty(HierarchyTreeElement reference)
        {
            Reference = reference;
            // Starts true whatever the parent's state. It is only corrected when the parent's
            // active value later changes.
            _value = DefaultValue;
            Init();
        }

        public void Init()
        {
            // Root elements, and elements whose parent has no ElementActiveProperty yet, subscribe
            // to nothing. Their value changes only when set directly.
            ElementActiveProperty parent = Reference.ParentHierarchyTreeNode?.GetProperty<ElementActiveProperty>();
            if (parent == null) return;
            
            parent.OnPropertyChanged += OnElementSelectedChanged;
        }

        public bool Value
        {
            get => _value;
            set => SetValue(value);
        }

        private void OnElementSelectedChanged(object sender, PropertyEventArgs e)
        {
            // The handler is only attached to ElementActiveProperty, so this cast holds for its
            // events.
            ElementActiveProperty property = (ElementActiveProperty) e.Result;

            if (property.Value)
            {
                HierarchyTreeElement element = e.Result.Reference;
                // This is AncestorActiveProperty's own static set, not
                // ElementActiveProperty.AllInactiveElements. It holds the parent when the parent's
                // ancestors are inactive.
                bool isParentInactive = AllInactiveElements.Contains(element);
                SetValue(!isParentInactive);
            }
            else
            {
                SetValue(false);
            }
        }

        /// <summary>
        /// Sets the value and raises <see cref="OnPropertyChanged"/>.
        /// When the element itself is active, the value is passed on to its child elements.
        /// </summary>
        private void SetValue(bool value)
        {
            // The early return also ends the recursion below, at children that already hold the
            // value.
            if (_value == value) return;
            _value = value;

            if (_value == false)
            {
                // Static, so this set is shared by every tree in the process. An element only
                // leaves it through SetValue(true) or Destroy.
                AllInactiveElements.Add(Reference);
            }
            else
            {
                AllInactiveElements.Remove(Reference);
            }
            
            // Children of an inactive element are already false through their own subscription to
            // this element's active property, so they are skipped.
            if (ElementActiveProperty.AllActiveElements.Contains(Reference))
            {
                HierarchyTree hierarchyService = Reference.HierarchyTree;
                foreach (Transform transform in Reference.ModelChildren)
                {
                    // Recursive to the depth of the subtree. Every transform in ModelChildren
                    // needs a node with this property.
                    hierarchyService.GetHierarchyNode(transform).GetProperty<AncestorActiveProperty>().Value = value;
                }
            }

            // The sender is this property, whereas the other properties here send the element.
            OnPropertyChanged?.Invoke(this, new PropertyEventArgs(this));
        }

        public void Destroy()
        {
            if (AllInactiveElements.Contains(Reference))
            {
                AllInactiveElements.Remove(Reference);
            }

            Reference = null;
        }

        public bool DefaultValue => true;

        public bool HasDefaultValue => _value == DefaultValue;

        public byte[] ValueToBytes(BinarySerializationProvider serializationProvider)
        {
            return BitConverter.GetBytes(_value);
        }

        public void SetValueFromBytes(BinarySerializationProvider serializationProvider, byte[] bytes, bool calledFromService = true)
        {
            // Goes through Value, so children are updated and the event fires as for a local
            // change.
            Value = BitConverter.ToBoolean(bytes, 0);
        }
    }

    /// <summary>
    /// The element's own active flag. The static sets below are process-wide, and an element always
    /// sits in exactly one of them once it has changed.
    /// </summary>
    public class ElementActiveProperty : IHierarchyElementProperty<bool>, ISerializableHierarchyElementProperty
    {
        /// <summary>
        /// Event raised when the property is changed
        /// </summary>
        public event EventHandler<PropertyEventArgs> OnPropertyChanged;

        /// <summary>
        /// Reference to the visual part
        /// </summary>
        public HierarchyTreeElement Reference { get; private set; }

        public bool IncludeChildren => true;

        private bool _value;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="reference">The reference ModelHierarchyTreeElement</param>
        public ElementActiveProperty(HierarchyTreeElement reference)
        {
            Reference = reference;
            _value = DefaultValue;
            // Listed as active from construction. It is not added to the inactive set until it is
            // deactivated.
            AllActiveElements.Add(reference);
        }

        public void Init()
        {
            
        }

        public bool Value
        {
            get => _value;
            set => SetValue(value);
        }

        public void SetValue(bool value, bool calledFromService = true)
        {
            if (value == _value) return;
            _value = value;

            // Each branch adds to one set and removes from the other, so the two sets stay
            // disjoint.
            if (_value)
            {
                AllActiveElements.Add(Reference);
                AllInactiveElements.Remove(Reference);
            }
            else
            {
                AllActiveElements.Remove(Reference);
                AllInactiveElements.Add(Reference);
            }

            // Children's AncestorActiveProperty instances listen here, so this call cascades down
            // the tree.
            OnPropertyChanged?.Invoke(Reference, new PropertyEventArgs(this, calledFromService));
        }

        public void Destroy()
        {
            if (AllActiveElements.Contains(Reference))
            {
                AllActiveElements.Remove(Reference);
            }
            if (AllInactiveElements.Contains(Reference))
            {
                AllInactiveElements.Remove(Reference);
            }

            Reference = null;
        }

        public bool DefaultValue => true;

        public bool HasDefaultValue => _value == DefaultValue;

        public byte[] ValueToBytes(BinarySerializationProvider serializationProvider)
        {
            // One byte: 1 for true, 0 for false.
            return BitConverter.GetBytes(_value);
        }

        public void SetValueFromBytes(BinarySerializationProvider serializationProvider, byte[] bytes, bool calledFromService = true)
        {
            bool value = BitConverter.ToBoolean(bytes, 0);
            SetValue(value, calledFromService);
        }

        //Contains all the active elements of the hierarchy
        public static HashSet<HierarchyTreeElement> AllActiveElements = new HashSet<HierarchyTreeElement>();

        //Contains all the inactive elements of the hierarchy
        public static HashSet<HierarchyTreeElement> AllInactiveElements = new HashSet<HierarchyTreeElement>();
    }

    /// <summary>
    /// A/B mode flag. IsElementAMode travels with it in the serialized form but raises no event of
    /// its own.
    /// </summary>
    public class ElementAToBModeProperty : IHierarchyElementProperty<bool>, ISerializableHierarchyElementProperty
    {
        /// <summary>
        /// Event raised when the property is changed
        /// </summary>
        public event EventHandler<PropertyEventArgs> OnPropertyChanged;

        /// <summary>
        /// Reference to the visual part
        /// </summary>
        public HierarchyTreeElement Reference { get; private set; }

        public bool IncludeChildren => true;

        private bool _value;
        
        public bool IsElementAMode;

        public bool DefaultValue => false;

        public bool HasDefaultValue => _value == DefaultValue;

        public static HashSet<HierarchyTreeElement> AllAToBModeOnElements = new HashSet<HierarchyTreeElement>();

        public static HashSet<HierarchyTreeElement> AllAToBModeOffElements = new HashSet<HierarchyTreeElement>();
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="reference">The reference ModelHierarchyTreeElement</param>
        public ElementAToBModeProperty(HierarchyTreeElement reference)
        {
            Reference = reference;
            // The element is in neither static set until the first SetValue.
            _value = DefaultValue;
        }

        public void Init()
        {
            
        }

        public bool Value
        {
            get => _value;
            set => SetValue(value);
        }

        /// <summary>
        /// Set the A/B mode state
        /// </summary>
        /// <param name="value">A/B mode state</param>
        /// <param name="calledFromService">If it was called from the service, the service will take care that the elements
        /// will be processed accordingly.</param>
        private void SetValue(bool value, bool calledFromService = true)
        {
            // There is no early return on an unchanged value. Every set rewrites the sets and
            // raises OnPropertyChanged.
            _value = value;

            if (_value)
            {
                AllAToBModeOnElements.Add(Reference);
                AllAToBModeOffElements.Remove(Reference);
            }
            else
            {
                AllAToBModeOnElements.Remove(Reference);
                AllAToBModeOffElements.Add(Reference);
            }

            OnPropertyChanged?.Invoke(Reference, new PropertyEventArgs(this, calledFromService));
        }

        public void Destroy()
        {
            if (AllAToBModeOnElements.Contains(Reference))
            {
                AllAToBModeOnElements.Remove(Reference);
            }
            if (AllAToBModeOffElements.Contains(Reference))
            {
                AllAToBModeOffElements.Remove(Reference);
            }

            Reference = null;
        }

        public byte[] ValueToBytes(BinarySerializationProvider serializationProvider)
        {
            // Two bytes, value first and then IsElementAMode. For example, on with A mode false
            // gives {1, 0}.
            var valueBytes = BitConverter.GetBytes(_value).ToList();
            var isElementAModeBytes = BitConverter.GetBytes(IsElementAMode).ToList();
            List<byte> resultBytes = new List<byte>();
            resultBytes.AddRange(valueBytes);
            resultBytes.AddRange(isElementAModeBytes);
            return resultBytes.ToArray();
        }

        public void SetValueFromBytes(BinarySerializationProvider serializationProvider, byte[] bytes, bool calledFromService = true)
        {
            bool value = BitConverter.ToBoolean(bytes, 0);
            // Assigned before SetValue, so handlers of the change event already see the new mode.
            IsElementAMode = BitConverter.ToBoolean(bytes, 1);
            SetValue(value, calledFromService);
        }
    }

    public class ElementFlexibleProperty : IHierarchyElementProperty<FlexiblePartGenerationState>, ISerializableHierarchyElementProperty
    {
        /// <summary>
        /// Event raised when the property is changed
        /// </summary>
        public event EventHandler<PropertyEventArgs> OnPropertyChanged;

        public FlexiblePartGenerationState Value
        {
            get => _value;
            set => SetValue(value);
        }

        /// <summary>
        /// Contains the <see cref="FlexiblePartGenerationState"/> value which is set initially as the default.
        /// </summary>
        public FlexiblePartGenerationState DefaultValue => FlexiblePartGenerationState.NotFlexible;

        /// <summary>
        /// Reference to the visual part
        /// </summary>
        public HierarchyTreeElement Reference { get; private set; }

        public bool IncludeChildren => false;

        public bool HasDefaultValue
        {
            get => _value == DefaultValue;
        }

        /// <summary>
        /// Where the value is stored
        /// </summary>
        private FlexiblePartGenerationState _value;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="reference">The reference ModelHierarchyTreeElement</param>
        public ElementFlexibleProperty(HierarchyTreeElement reference)
        {
            Reference = reference;
            _value = DefaultValue;
        }

        public void Init()
        {
            
        }

        public void Destroy()
        {
            Reference = null;
        }

        public byte[] ValueToBytes(BinarySerializationProvider serializationProvider)
        {
            // Four bytes in the machine's byte order. Enum value 2 gives {2, 0, 0, 0} on
            // little-endian platforms.
            var valueBytes = BitConverter.GetBytes((int)Value).ToList();
            List<byte> resultBytes = new List<byte>();
            resultBytes.AddRange(valueBytes);
            return resultBytes.ToArray();
        }

        public void SetValueFromBytes(BinarySerializationProvider serializationProvider, byte[] data, bool calledFromService = true)
        {
            // Reads the first four bytes; an array shorter than four throws ArgumentException.
            int value = BitConverter.ToInt32(data, 0);
            SetValue((FlexiblePartGenerationState)value, calledFromService);
        }

        /// <summary>
        /// Set the flexible part generation state
        /// </summary>
        /// <param name="value">Flexible part generation state</param>
        /// <param name="calledFromService">If it was called from the service, the service will take care that the elements
        /// will be processed accordingly.</param>
        private void SetValue(FlexiblePartGenerationState value, bool calledFromService = true)
        {
            // Assigning the current state raises no event.
            if (value == _value) return;
            _value = value;

            OnPropertyChanged?.Invoke(Reference, new PropertyEventArgs(this, calledFromService));
        }
    }

    /// <summary>
    /// Lock flag per element. Once changed, each element sits in exactly one of the two static
    /// sets.
    /// </summary>
    public class ElementLockProperty : IHierarchyElementProperty<bool>, ISerializableHierarchyElementProperty
    {
        /// <summary>
        /// Event raised when the property is changed
        /// </summary>
        public event EventHandler<PropertyEventArgs> OnPropertyChanged;

        /// <summary>
        /// Reference to the visual part
        /// </summary>
        public HierarchyTreeElement Reference { get; private set; }

        public bool IncludeChildren => true;

        private bool _value;

        public bool DefaultValue => false;

        public bool HasDefaultValue => _value == DefaultValue;

        /// <summary>
        /// Contains all of the elements locked state
        /// </summary>
        public static HashSet<HierarchyTreeElement> AllLockElements = new HashSet<HierarchyTreeElement>();

        /// <summary>
        /// Contains all the elements unlock state
        /// </summary>
        public static HashSet<HierarchyTreeElement> AllUnlockElements = new HashSet<HierarchyTreeElement>();

        public void Init()
        {
            
        }

        public bool Value
        {
            get => _value;
            set => SetValue(value);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="reference">The reference ModelHierarchyTreeElement</param>
        public ElementLockProperty(HierarchyTreeElement reference)
        {
            Reference = reference;
            _value = DefaultValue;
            // Unlike pin and mesh collision, a new element is listed as unlocked straight away.
            AllUnlockElements.Add(reference);
        }

        /// <summary>
        /// Set the lock/unlock state
        /// </summary>
        /// <param name="value">Locked state</param>
        /// <param name="calledFromService">If it was called from the service, the service will take care that the elements
        /// will be processed accordingly.</param>
        public void SetValue(bool value, bool calledFromService = true)
        {
            // Assigning the current state leaves the sets untouched and raises no event.
            if (value == _value) return;
            _value = value;

            if (_value)
            {
                AllLockElements.Add(Reference);
                AllUnlockElements.Remove(Reference);
            }
            else
            {
                AllLockElements.Remove(Reference);
                AllUnlockElements.Add(Reference);
            }

            OnPropertyChanged?.Invoke(Reference, new PropertyEventArgs(this, calledFromService));
        }

        public void Destroy()
        {
            if (AllLockElements.Contains(Reference))
            {
                AllLockElements.Remove(Reference);
            }
            if (AllUnlockElements.Contains(Reference))
            {
                AllUnlockElements.Remove(Reference);
            }

            Reference = null;
        }

        public byte[] ValueToBytes(BinarySerializationProvider serializationProvider)
        {
            return BitConverter.GetBytes(_value);
        }

        public void SetValueFromBytes(BinarySerializationProvider serializationProvider, byte[] bytes, bool calledFromService = true)
        {
            bool value = BitConverter.ToBoolean(bytes, 0);
            SetValue(value, calledFromService);
        }
    }

    /// <summary>
    /// Both lists are static and shared process-wide. An element enters one only after its first
    /// change from the default.
    /// </summary>
    public class ElementMeshCollisionProperty : IHierarchyElementProperty<bool>, ISerializableHierarchyElementProperty
    {
        /// <summary>
        /// Event raised when the property is changed
        /// </summary>
        public event EventHandler<PropertyEventArgs> OnPropertyChanged;

        /// <summary>
        /// Reference to the visual part
        /// </summary>
        public HierarchyTreeElement Reference { get; private set; }

        public bool IncludeChildren => true;

        private bool _value;

        public bool DefaultValue => false;

        public bool HasDefaultValue => _value == DefaultValue;

        public static List<HierarchyTreeElement> AllMeshCollisionOnElements = new List<HierarchyTreeElement>();
        public static List<HierarchyTreeElement> AllMeshCollisionOffElements = new List<HierarchyTreeElement>();

        public void Init()
        {
            
        }

        public bool Value
        {
            get => _value;
            set => SetValue(value);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="reference">The reference ModelHierarchyTreeElement</param>
        public ElementMeshCollisionProperty(HierarchyTreeElement reference)
        {
            Reference = reference;
            _value = DefaultValue;
        }

        /// <summary>
        /// Set the mesh collision state
        /// </summary>
        /// <param name="value">Mesh collision state</param>
        /// <param name="calledFromService">If it was called from the service, the service will take care that the elements
        /// will be processed accordingly.</param>
        private void SetValue(bool value, bool calledFromService = true)
        {
            // Add only runs on a real change, so one property never puts duplicate entries into a
            // list.
            if (value == _value) return;
            _value = value;

            if (_value)
            {
                AllMeshCollisionOnElements.Add(Reference);
                // List.Remove searches linearly, so this grows with the number of tracked
                // elements.
                AllMeshCollisionOffElements.Remove(Reference);
            }
            else
            {
                AllMeshCollisionOnElements.Remove(Reference);
                AllMeshCollisionOffElements.Add(Reference);
            }

            OnPropertyChanged?.Invoke(Reference, new PropertyEventArgs(this, calledFromService));
        }

        public void Destroy()
        {
            if (AllMeshCollisionOnElements.Contains(Reference))
            {
                AllMeshCollisionOnElements.Remove(Reference);
            }

            if (AllMeshCollisionOffElements.Contains(Reference))
            {
                AllMeshCollisionOffElements.Remove(Reference);
            }

            Reference = null;
        }

        public byte[] ValueToBytes(BinarySerializationProvider serializationProvider)
        {
            return BitConverter.GetBytes(_value);
        }

        public void SetValueFromBytes(BinarySerializationProvider serializationProvider, byte[] bytes, bool calledFromService = true)
        {
            bool value = BitConverter.ToBoolean(bytes, 0);
            SetValue(value, calledFromService);
        }
    }

    /// <summary>
    /// Same bookkeeping as mesh collision. New elements are in neither list until pinned or
    /// unpinned once.
    /// </summary>
    public class ElementPinProperty : IHierarchyElementProperty<bool>, ISerializableHierarchyElementProperty
    {
        /// <summary>
        /// Event raised when the property is changed
        /// </summary>
        public event EventHandler<PropertyEventArgs> OnPropertyChanged;

        /// <summary>
        /// Reference to the visual part
        /// </summary>
        public HierarchyTreeElement Reference { get; private set; }

        public bool IncludeChildren => true;

        public bool DefaultValue => false;

        public bool HasDefaultValue => _value == DefaultValue;

        private bool _value;

        public static List<HierarchyTreeElement> AllPinnedElements = new List<HierarchyTreeElement>();
        public static List<HierarchyTreeElement> AllUnpinnedElements = new List<HierarchyTreeElement>();

        public void Init()
        {
            
        }

        public bool Value
        {
            get => _value;
            set => SetValue(value);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="reference">The reference ModelHierarchyTreeElement</param>
        public ElementPinProperty(HierarchyTreeElement reference)
        {
            Reference = reference;
            _value = DefaultValue;
        }

        /// <summary>
        /// Set the pin/unpin state
        /// </summary>
        /// <param name="value">Pinned state</param>
        /// <param name="calledFromService">If it was called from the service, the service will take care that the elements
        /// will be processed accordingly.</param>
        private void SetValue(bool value, bool calledFromService = true)
        {
            // Assigning the current state raises no event and leaves both lists as they are.
            if (value == _value) return;
            _value = value;

            if (_value)
            {
                AllPinnedElements.Add(Reference);
                AllUnpinnedElements.Remove(Reference);
            }
            else
            {
                AllPinnedElements.Remove(Reference);
                AllUnpinnedElements.Add(Reference);
            }

            OnPropertyChanged?.Invoke(Reference, new PropertyEventArgs(this, calledFromService));
        }

        public void Destroy()
        {
            // Destroy must run for discarded elements, or they stay in the static lists.
            if (AllPinnedElements.Contains(Reference))
            {
                AllPinnedElements.Remove(Reference);
            }

            if (AllUnpinnedElements.Contains(Reference))
            {
                AllUnpinnedElements.Remove(Reference);
            }

            Reference = null;
        }

        public byte[] ValueToBytes(BinarySerializationProvider serializationProvider)
        {
            return BitConverter.GetBytes(_value);
        }

        public void SetValueFromBytes(BinarySerializationProvider serializationProvider, byte[] bytes, bool calledFromService = true)
        {
            bool value = BitConverter.ToBoolean(bytes, 0);
            SetValue(value, calledFromService);
        }
    }
}
