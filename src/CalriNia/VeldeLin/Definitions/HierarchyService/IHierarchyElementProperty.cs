/*
 * A property attached to a hierarchy tree element. It adds change events, a default value,
 * explicit Init and Destroy calls and an IncludeChildren flag on top of byte serialization; the
 * generic form adds a typed Value and DefaultValue.
 */
using System;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.Services.HierarchyService;

namespace CalriNia.VeldeLin.Definitions.HierarchyService
{
    public interface IHierarchyElementProperty : ISerializableHierarchyElementProperty
    {
        event EventHandler<PropertyEventArgs> OnPropertyChanged;
        HierarchyTreeElement Reference { get; }
        bool IncludeChildren { get; }
        void Destroy();
        bool HasDefaultValue { get; }
        void Init();
    }

    public interface IHierarchyElementProperty<TValue> : IHierarchyElementProperty
    {
        TValue Value { get; set; }
        TValue DefaultValue { get; }
    }
}
