// Stand-in for CoordinateSharp's CoordinatePart (coordinate library): one latitude or longitude value with its degree/minute/second split.
using System;
using System.Globalization;

namespace CoordinateSharp
{
    public enum CoordinateType
    {
        Lat,
        Long
    }

    public enum CoordinatesPosition
    {
        N,
        E,
        S,
        W
    }

    public class CoordinatePart
    {
        public CoordinatePart(double value, CoordinateType type)
        {
            DecimalDegree = value;
            CoordinateType = type;
        }

        public double DecimalDegree { get; set; }
        public CoordinateType CoordinateType { get; }

        public CoordinatesPosition Position => CoordinateType == CoordinateType.Lat
            ? (DecimalDegree < 0 ? CoordinatesPosition.S : CoordinatesPosition.N)
            : (DecimalDegree < 0 ? CoordinatesPosition.W : CoordinatesPosition.E);

        public int Degrees => (int)Math.Truncate(Math.Abs(DecimalDegree));
        public double DecimalMinute => (Math.Abs(DecimalDegree) - Degrees) * 60.0;
        public int Minutes => (int)Math.Truncate(DecimalMinute);
        public double Seconds => (DecimalMinute - Minutes) * 60.0;

        public double ToDouble() => DecimalDegree;

        /// <summary>
        /// Symbols here follow Display_Symbols alone, and degrees always print without leading
        /// zeros or hyphens. CoordinateSharp also honours the leading-zero, hyphen and per-unit
        /// symbol options, so strings built with those options set differ from the library's.
        /// </summary>
        public string ToString(CoordinateFormatOptions options)
        {
            var round = Math.Max(0, options.Round);
            switch (options.Format)
            {
                case CoordinateFormatType.Decimal:
                    return Math.Round(DecimalDegree, round).ToString(FixedFormat(round, options.Display_Trailing_Zeros), CultureInfo.InvariantCulture);
                case CoordinateFormatType.Decimal_Degree:
                    return Wrap(Math.Round(Math.Abs(DecimalDegree), round).ToString(FixedFormat(round, options.Display_Trailing_Zeros), CultureInfo.InvariantCulture) + (options.Display_Symbols ? "º" : ""), options);
                case CoordinateFormatType.Degree_Decimal_Minutes:
                    return Wrap(Degrees + (options.Display_Symbols ? "º " : " ") + Math.Round(DecimalMinute, round).ToString(FixedFormat(round, options.Display_Trailing_Zeros), CultureInfo.InvariantCulture) + (options.Display_Symbols ? "'" : ""), options);
                default:
                    return Wrap(Degrees + (options.Display_Symbols ? "º " : " ") + Minutes + (options.Display_Symbols ? "' " : " ") + Math.Round(Seconds, round).ToString(FixedFormat(round, options.Display_Trailing_Zeros), CultureInfo.InvariantCulture) + (options.Display_Symbols ? "\"" : ""), options);
            }
        }

        private string Wrap(string value, CoordinateFormatOptions options) =>
            options.Position_First ? Position + " " + value : value + " " + Position;

        private static string FixedFormat(int round, bool trailingZeros) =>
            round == 0 ? "0" : "0." + new string(trailingZeros ? '0' : '#', round);

        public override string ToString() => ToString(new CoordinateFormatOptions());
    }
}
