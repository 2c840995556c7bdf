// Stand-in for Zenject's transform binders (engine part): UnderTransform for the game objects a binding makes.
using System;
using UnityEngine;

namespace Zenject
{
    public partial class ScopeConcreteIdArgConditionCopyNonLazyBinder
    {
        public ScopeConcreteIdArgConditionCopyNonLazyBinder UnderTransform(Transform parent)
        {
            BindInfo.ParentTransform = parent;
            return this;
        }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder UnderTransform(Func<InjectContext, Transform> parentGetter)
        {
            BindInfo.ParentTransform = parentGetter;
            return this;
        }
    }
}
