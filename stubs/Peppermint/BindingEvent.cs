// Stand-in for Peppermint Data Binding's Peppermint.DataBinding.BindingEvent: the handler list behind a PropertyChanged event, safe against changes while invoking.
using System;
using System.Collections.Generic;

namespace Peppermint.DataBinding
{
    public class BindingEvent
    {
        readonly List<Action<object, string>> handlers = new List<Action<object, string>>();

        public int Count => handlers.Count;

        public void Add(Action<object, string> handler)
        {
            if (handler != null) handlers.Add(handler);
        }

        public void Remove(Action<object, string> handler)
        {
            var index = handlers.LastIndexOf(handler);
            if (index >= 0) handlers.RemoveAt(index);
        }

        public void Clear() => handlers.Clear();

        public void Invoke(object sender, string propertyName)
        {
            if (handlers.Count == 0) return;
            foreach (var handler in handlers.ToArray()) handler(sender, propertyName);
        }
    }
}
