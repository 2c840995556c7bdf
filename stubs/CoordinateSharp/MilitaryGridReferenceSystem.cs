// Stand-in for CoordinateSharp's MilitaryGridReferenceSystem (coordinate library): MGRS grid references from and to UTM.
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace CoordinateSharp
{
    public class MilitaryGridReferenceSystem
    {
        private static readonly string[] ColumnSets = { "ABCDEFGH", "JKLMNPQR", "STUVWXYZ" };
        private const string RowLetters = "ABCDEFGHJKLMNPQRSTUV";

        public MilitaryGridReferenceSystem(string latZone, int longZone, string digraph, double easting, double northing)
        {
            LatZone = latZone.ToUpperInvariant();
            LongZone = longZone;
            Digraph = digraph.ToUpperInvariant();
            Easting = easting;
            Northing = northing;
        }

        internal MilitaryGridReferenceSystem(UniversalTransverseMercator utm)
        {
            LatZone = utm.LatZone;
            LongZone = utm.LongZone;
            var column = ColumnSets[(utm.LongZone - 1) % 3];
            var columnIndex = (int)Math.Floor(utm.Easting / 100000) - 1;
            var rowIndex = (int)Math.Floor(utm.Northing / 100000) % 20;
            if (utm.LongZone % 2 == 0) rowIndex = (rowIndex + 5) % 20;
            Digraph = column[Math.Clamp(columnIndex, 0, 7)].ToString() + RowLetters[rowIndex];
            Easting = utm.Easting % 100000;
            Northing = utm.Northing % 100000;
        }

        public string LatZone { get; }
        public int LongZone { get; }
        public string Digraph { get; }
        public double Easting { get; }
        public double Northing { get; }

        public static Coordinate MGRStoLatLong(MilitaryGridReferenceSystem mgrs) => MGRStoLatLong(mgrs, new EagerLoad());

        public static Coordinate MGRStoLatLong(MilitaryGridReferenceSystem mgrs, EagerLoad eagerLoad)
        {
            var utm = mgrs.ToUtm();
            if (utm == null || utm.Out_Of_Bounds) throw new ArgumentOutOfRangeException(nameof(mgrs), "MGRS coordinate is out of bounds.");
            return UniversalTransverseMercator.ConvertUTMtoLatLong(utm, eagerLoad);
        }

        internal UniversalTransverseMercator ToUtm()
        {
            var column = ColumnSets[(LongZone - 1) % 3].IndexOf(Digraph[0]);
            var row = RowLetters.IndexOf(Digraph[1]);
            var band = TransverseMercator.Bands.IndexOf(LatZone[0]);
            if (column < 0 || row < 0 || band < 0) return null;
            if (LongZone % 2 == 0) row = (row + 15) % 20;
            var easting = (column + 1) * 100000.0 + Easting;
            var northing = row * 100000.0 + Northing;
            var bandSouth = -80.0 + band * 8;
            TransverseMercator.Forward(bandSouth, TransverseMercator.CentralMeridian(LongZone), LongZone, out _, out var bandMinNorthing);
            if (bandSouth < 0 && bandSouth + 8 > 0) bandMinNorthing = 0;
            if (bandSouth >= 0 && bandMinNorthing >= TransverseMercator.FalseNorthingSouth) bandMinNorthing -= TransverseMercator.FalseNorthingSouth;
            while (northing < bandMinNorthing - 100000) northing += 2000000;
            return new UniversalTransverseMercator(LatZone, LongZone, easting, northing);
        }

        public override string ToString() =>
            LongZone + LatZone + " " + Digraph + " " +
            ((int)Math.Round(Easting)).ToString("00000", CultureInfo.InvariantCulture) + " " +
            ((int)Math.Round(Northing)).ToString("00000", CultureInfo.InvariantCulture);

        internal static bool TryParse(string text, out MilitaryGridReferenceSystem mgrs)
        {
            mgrs = null;
            var compact = Regex.Replace(text, @"\s+", "").ToUpperInvariant();
            var match = Regex.Match(compact, @"^(\d{1,2})([C-HJ-NP-X])([A-HJ-NP-Z])([A-HJ-NP-V])(\d*)$");
            if (!match.Success) return false;
            var digits = match.Groups[5].Value;
            if (digits.Length % 2 != 0 || digits.Length > 10) return false;
            var half = digits.Length / 2;
            double easting = 0, northing = 0;
            if (half > 0)
            {
                var scale = Math.Pow(10, 5 - half);
                easting = int.Parse(digits.Substring(0, half), CultureInfo.InvariantCulture) * scale;
                northing = int.Parse(digits.Substring(half), CultureInfo.InvariantCulture) * scale;
            }
            var zone = int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            if (zone < 1 || zone > 60) return false;
            mgrs = new MilitaryGridReferenceSystem(match.Groups[2].Value, zone, match.Groups[3].Value + match.Groups[4].Value, easting, northing);
            return mgrs.ToUtm() != null;
        }
    }
}
