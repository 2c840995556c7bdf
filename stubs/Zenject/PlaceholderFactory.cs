// Stand-in for Zenject's Zenject.PlaceholderFactory<...>: factories with 0 to 3 parameters whose values the container makes and injects.
using System.Collections.Generic;

namespace Zenject
{
    public class PlaceholderFactory<TValue> : PlaceholderFactoryBase<TValue>, IFactory<TValue>
    {
        public virtual TValue Create() => CreateInternal(new List<object>());
    }

    public class PlaceholderFactory<TParam1, TValue> : PlaceholderFactoryBase<TValue>, IFactory<TParam1, TValue>
    {
        /// <summary>
        /// Arguments go as bare objects, where Zenject pairs each with a type, the declared one
        /// when the argument is null.
        /// </summary>
        public virtual TValue Create(TParam1 param) => CreateInternal(new List<object> { param });
    }

    public class PlaceholderFactory<TParam1, TParam2, TValue> : PlaceholderFactoryBase<TValue>, IFactory<TParam1, TParam2, TValue>
    {
        public virtual TValue Create(TParam1 param1, TParam2 param2) => CreateInternal(new List<object> { param1, param2 });
    }

    public class PlaceholderFactory<TParam1, TParam2, TParam3, TValue> : PlaceholderFactoryBase<TValue>, IFactory<TParam1, TParam2, TParam3, TValue>
    {
        public virtual TValue Create(TParam1 param1, TParam2 param2, TParam3 param3)
            => CreateInternal(new List<object> { param1, param2, param3 });
    }
}
