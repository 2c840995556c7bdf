/*
 * Converts any typed sequence into a new List<object>, the parameter type that UpdateListItems
 * expects.
 */
using System.Collections.Generic;
using System.Linq;

namespace CalriNia.ARES.GlobalGUI.ScrollableLists
{
    public static class AresScrollableListExtension
    {
        public static List<object> ToObjectList<T>(this IEnumerable<T> genericList)
        {
            return genericList.Select(listName => (object)listName).ToList();
        }
    }
}
