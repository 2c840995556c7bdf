// Stand-in for Zenject's Zenject.LazyInject<T>: resolves its value from the container on first access.
using System;

namespace Zenject
{
    public class LazyInject<T> : IValidatable
    {
        readonly DiContainer container;
        readonly InjectContext context;
        bool hasValue;
        T value;

        public LazyInject(DiContainer container, InjectContext context)
        {
            this.container = container;
            this.context = context;
        }

        public T Value
        {
            get
            {
                if (!hasValue)
                {
                    value = (T)container.Resolve(context);
                    hasValue = true;
                }
                return value;
            }
        }

        void IValidatable.Validate() => container.Resolve(context);
    }
}
