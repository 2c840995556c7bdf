/*
 * Serializes a UnityEngine.Object field and exposes it through an interface type, so the inspector
 * stores an object while code works with the interface. Value checks on read that the stored
 * object implements TInterface and throws when it does not. Value checks on write that the value
 * is a TObject. UnderlyingValue reads and writes the stored object without either check. The
 * equality operators compare the stored objects, and the implicit conversion goes through Value.
 */
using System;
using UnityEngine;

namespace _Absorber.Core.Utility.EditorUtilities.SerializeInterface
{
    [Serializable]
    public class InterfaceReference<TInterface, TObject> where TInterface : class where TObject : UnityEngine.Object
    {
        [SerializeField, HideInInspector] private TObject underlyingValue;

        public TInterface Value
        {
            // A null stored object gives null. A non-null object that is not a TInterface throws
            // here rather than returning null.
            get => underlyingValue is not null 
                ? underlyingValue as TInterface is { } value ? value : throw new InvalidOperationException($"{underlyingValue} needs to implement interface {nameof(TInterface)}.") 
                : default;
            // Assigning null clears the field. Any other value that is not a TObject throws
            // ArgumentException and leaves the field unchanged.
            set => underlyingValue = value switch
            {
                TObject targetValue => targetValue,
                null => default,
                _ => throw new ArgumentException($"{value} needs to be of type {typeof(TObject)}.", string.Empty)
            };
        }

        public TObject UnderlyingValue
        {
            get => underlyingValue;
            set => underlyingValue = value;
        }

        /// <summary>
        /// TObject is constrained to UnityEngine.Object, so this uses Unity's equality. A destroyed
        /// object counts as null, and two references that both hold nothing compare equal.
        /// </summary>
        public static bool operator ==(InterfaceReference<TInterface, TObject> obj1, InterfaceReference<TInterface, TObject> obj2)
        {
            if (obj1 is null || obj1.UnderlyingValue == null)
            {
                return obj2 is null || obj2.UnderlyingValue == null;
            }
            
            return obj2 is not null && obj1.UnderlyingValue == obj2.UnderlyingValue;
        }

        public static bool operator !=(InterfaceReference<TInterface, TObject> obj1, InterfaceReference<TInterface, TObject> obj2)
        {
            return !(obj1 == obj2);
        }

        public InterfaceReference()
        {
        }

        public InterfaceReference(TObject target)
        {
            UnderlyingValue = target;
        }

        /// <summary>
        /// If the interface instance is not a TObject, the `as` cast gives null and the reference
        /// starts out empty instead of throwing.
        /// </summary>
        public InterfaceReference(TInterface @interface)
        {
            UnderlyingValue = @interface as TObject;
        }

        public static implicit operator TInterface(InterfaceReference<TInterface, TObject> obj)
        {
            return obj.Value;
        }
    }

    /// <summary>
    /// Stores a reference to an asset or scene object implementing the interface <typeparamref name="TInterface"/>.
    /// </summary>
    /// <typeparam name="TInterface">The interface to be stored.</typeparam>
    [Serializable]
    public class InterfaceReference<TInterface> : InterfaceReference<TInterface, UnityEngine.Object> where TInterface : class
    {
    }
}
