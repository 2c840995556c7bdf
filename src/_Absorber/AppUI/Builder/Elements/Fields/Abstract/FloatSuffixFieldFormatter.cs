/*
 * Float formatters that append a fixed unit suffix when displaying a value and strip it before
 * parsing; for example, the " m" suffix turns 2.5 into "2.5 m" and back.
 */
namespace _Absorber.AppUI.Builder.Elements.Fields.Abstract
{
    public abstract class FloatSuffixFieldFormatter : ITypeFieldFormatter<float>
    {
        protected abstract string Suffix { get; }

        int SuffixSize => Suffix.Length;

        public float StringToValue(string value)
        {
            // The suffix is removed only when it ends the text, so "3 km" under the meter
            // formatter keeps its letters and fails to parse.
            var trimmed          = value.EndsWith(Suffix) ? value[..^SuffixSize] : value;

            // Unparseable input yields 0 instead of throwing.
            return float.TryParse(trimmed, out var result) ? result : 0;
        }

        public string ValueToString(float value) => $"{value}{Suffix}";
    }

    public class MeterDistanceFieldFormatter : FloatSuffixFieldFormatter
    {
        protected override string Suffix => " m";
    }

    public class KilometerDistanceFieldFormatter : FloatSuffixFieldFormatter
    {
        protected override string Suffix => " km";
    }

    public class DegreeFieldFormatter : FloatSuffixFieldFormatter
    {
        protected override string Suffix => " °";
    }
}
