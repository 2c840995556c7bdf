// Stand-in for Peppermint Data Binding's Peppermint.DataBinding.BindingManager: named sources; a data context registered under a name gets that source.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Peppermint.DataBinding
{
    public class BindingManager
    {
        static BindingManager instance;

        readonly Dictionary<string, object> sources = new Dictionary<string, object>();
        readonly Dictionary<IDataContext, string> dataContexts = new Dictionary<IDataContext, string>();

        public static BindingManager Instance => instance ??= new BindingManager();

        public IReadOnlyDictionary<string, object> Sources => sources;

        /// <summary>Registers the source under the name (by default its type name) and gives it to the data contexts waiting for that name.</summary>
        public void AddSource(object source, string name = null)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            name ??= source.GetType().Name;
            sources[name] = source;
            foreach (var pair in dataContexts.Where(p => p.Value == name).ToList())
            {
                pair.Key.Source = source;
            }
        }

        public void RemoveSource(object source)
        {
            foreach (var name in sources.Where(p => ReferenceEquals(p.Value, source)).Select(p => p.Key).ToList())
            {
                sources.Remove(name);
                foreach (var pair in dataContexts.Where(p => p.Value == name).ToList())
                {
                    if (ReferenceEquals(pair.Key.Source, source)) pair.Key.Source = null;
                }
            }
        }

        public void RemoveSource(string name)
        {
            if (sources.TryGetValue(name, out var source)) RemoveSource(source);
        }

        public object GetSource(string name) => sources.TryGetValue(name, out var source) ? source : null;

        /// <summary>The data context gets the source of this name now or when it is added.</summary>
        public void AddDataContext(IDataContext dataContext, string name)
        {
            if (dataContext == null) throw new ArgumentNullException(nameof(dataContext));
            dataContexts[dataContext] = name;
            if (name != null && sources.TryGetValue(name, out var source)) dataContext.Source = source;
        }

        public void RemoveDataContext(IDataContext dataContext)
        {
            if (dataContext == null || !dataContexts.Remove(dataContext)) return;
            dataContext.Source = null;
        }
    }
}
