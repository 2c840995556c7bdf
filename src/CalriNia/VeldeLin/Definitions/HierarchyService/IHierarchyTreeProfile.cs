using System;
using Microsoft.MixedReality.Toolkit.Utilities;

namespace CalriNia.VeldeLin.Definitions.HierarchyService
{
    /// <summary>
    ///     interface defining an implementing profile
    ///     for a <see cref="HierarchyService.HierarchyTree" /> component
    ///     in the
    ///     <see cref=" CalriNia.VeldeLin.Definitions.HierarchyService.ICalriNiaHierarchyService" />
    ///     service:
    ///     instances of this interface need to
    ///     a) provide a StartIndex for the indices their describing objects
    ///     b) provide a Range determining the index for services deriving
    ///     from
    ///     c) include buildtime .asmdef assembly-references of all
    ///     <see cref="HierarchyElementProperty" />
    ///     types they are defining
    ///     needing it as public code-readable property
    /// </summary>
    public interface IHierarchyTreeProfile
    {
        /// <summary>
        ///     should be the starting index for all the
        ///     <see cref="HierarchyElementProperty" /> definitions
        ///     in this profile
        /// </summary>
        int StartIndex { get; }

        /// <summary>
        ///     determines the range of the current <see cref="IHierarchyTreeProfile" />
        ///     up until which the current <see cref="IHierarchyTreeProfile" /> will take hold
        ///     over the index space
        ///     and be responsible for the serialization and ordering of the
        ///     <see cref="HierarchyElementProperty" /> instances it includes
        /// </summary>
        int Range { get; }

        /// <summary>
        ///     current <see cref="IHierarchyTreeProfile" /> distincting all of the
        ///     defined
        ///     <see cref="HierarchyElementProperty" /> types (as
        ///     <see cref="SystemType" />
        /// </summary>
        SystemType[] PropertySystemTypes { get; }

        /// <summary>
        ///     current <see cref="IHierarchyTreeProfile" /> distincting all of the
        ///     defined
        ///     <see cref="HierarchyElementProperty" /> types
        /// </summary>
        Type[] PropertyTypes { get; }
    }
}
