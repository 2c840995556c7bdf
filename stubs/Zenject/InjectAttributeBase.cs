// Stand-in for Zenject's Zenject.InjectAttributeBase: common part of the attributes that mark members for injection.
using System;

namespace Zenject
{
    public abstract class InjectAttributeBase : Attribute
    {
        public bool Optional { get; set; }
        public object Id { get; set; }
        public InjectSources Source { get; set; }
    }
}
