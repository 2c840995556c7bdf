// Stand-in for CoordinateSharp's CoordinateFormatOptions and CoordinateFormatType (coordinate library): how a Coordinate prints.
namespace CoordinateSharp
{
    public enum CoordinateFormatType
    {
        Decimal_Degree,
        Degree_Decimal_Minutes,
        Degree_Minutes_Seconds,
        Decimal
    }

    public class CoordinateFormatOptions
    {
        public CoordinateFormatType Format { get; set; } = CoordinateFormatType.Degree_Minutes_Seconds;
        public int Round { get; set; } = 3;
        /// <summary>
        /// This stub's printing never reads Display_Leading_Zeros, Display_Hyphens or the separate
        /// degree, minute and second symbol switches. In CoordinateSharp these options change the
        /// output.
        /// </summary>
        public bool Display_Leading_Zeros { get; set; }
        public bool Display_Trailing_Zeros { get; set; }
        public bool Display_Symbols { get; set; } = true;
        public bool Display_Degree_Symbol { get; set; } = true;
        public bool Display_Minute_Symbol { get; set; } = true;
        public bool Display_Seconds_Symbol { get; set; } = true;
        public bool Display_Hyphens { get; set; }
        public bool Position_First { get; set; } = true;
    }
}
