// Stand-in for Odin Inspector's Sirenix.OdinInspector.PropertySpaceAttribute: inspector spacing; no behaviour at run time.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public sealed class PropertySpaceAttribute : Attribute
    {
        public PropertySpaceAttribute()
        {
            SpaceBefore = 8;
        }

        public PropertySpaceAttribute(float spaceBefore, float spaceAfter = 0)
        {
            SpaceBefore = spaceBefore;
            SpaceAfter = spaceAfter;
        }

        public float SpaceBefore { get; set; }
        public float SpaceAfter { get; set; }
    }
}
