// Stand-in for Peppermint Data Binding's Peppermint.DataBinding.BinderAttribute: marks a component as a binder (editor tooling); no behaviour at run time.
using System;

namespace Peppermint.DataBinding
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class BinderAttribute : Attribute
    {
    }
}
