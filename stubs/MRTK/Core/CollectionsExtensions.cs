// Stand-in for MRTK2's CollectionsExtensions (namespace Microsoft.MixedReality.Toolkit): collection helpers the project calls.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Microsoft.MixedReality.Toolkit
{
    public static class CollectionsExtensions
    {
        public static ReadOnlyCollection<T> ToReadOnlyCollection<T>(this IEnumerable<T> elements)
        {
            return new ReadOnlyCollection<T>(elements.ToList());
        }
    }
}
