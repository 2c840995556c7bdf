// Stand-in for Peppermint Data Binding's Peppermint.DataBinding.BindingUtility (plain part): path helpers; the scene part (finding a view's data context) is in BindingUtility.Unity.cs.
namespace Peppermint.DataBinding
{
    public static partial class BindingUtility
    {
        /// <summary>The property name a path ends in ("A.B.Name" gives "Name").</summary>
        public static string GetPropertyName(string path)
        {
            if (string.IsNullOrEmpty(path)) return path;
            var index = path.LastIndexOf('.');
            return index < 0 ? path : path.Substring(index + 1);
        }
    }
}
