// Stand-in for USD.NET's IntrinsicTypeConverter (managed USD scene API): here only its identifier clean-up.
using System.Text;

namespace USD.NET
{
    public static class IntrinsicTypeConverter
    {
        /// <summary>Turns any text into a valid USD identifier: invalid characters become '_', and a leading digit gets a '_' in front.</summary>
        public static string MakeValidIdentifier(string name)
        {
            if (string.IsNullOrEmpty(name)) return "_";
            var sb = new StringBuilder(name.Length + 1);
            if (char.IsDigit(name[0])) sb.Append('_');
            foreach (var c in name) sb.Append((c < 128 && char.IsLetterOrDigit(c)) || c == '_' ? c : '_');
            return sb.ToString();
        }
    }
}
