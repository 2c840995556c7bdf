// Stand-in for GeographicLib's Geoid (geodesy library): reads a geoid height grid in GeographicLib's PGM form and interpolates the undulation.
using System;
using System.Globalization;
using System.IO;

namespace GeographicLib
{
    public class Geoid
    {
        private readonly ushort[] _raw;
        private readonly int _width;
        private readonly int _height;
        private double _offset;
        private double _scale;
        private readonly bool _cubic;

        /// <summary>
        /// Loads <paramref name="name"/> (with or without ".pgm") from <paramref name="path"/>.
        /// The grid is held in memory, so the object is safe to share between threads.
        /// </summary>
        public Geoid(string name, string path = "", bool cubic = true, bool threadsafe = false)
        {
            _cubic = cubic;
            var file = name.EndsWith(".pgm", StringComparison.OrdinalIgnoreCase) ? name : name + ".pgm";
            // An empty path resolves the file against the working directory. GeographicLib's Geoid
            // instead looks in its default geoid directory, taken from the
            // GEOGRAPHICLIB_GEOID_PATH or GEOGRAPHICLIB_DATA environment variables or its install
            // location.
            var full = string.IsNullOrEmpty(path) ? file : Path.Combine(path, file);
            using var stream = File.OpenRead(full);
            _offset = double.NaN;
            _scale = double.NaN;

            if (ReadToken(stream) != "P5") throw new InvalidDataException("Geoid file " + full + " is not a binary PGM file.");
            _width = int.Parse(ReadToken(stream), CultureInfo.InvariantCulture);
            _height = int.Parse(ReadToken(stream), CultureInfo.InvariantCulture);
            var maxValue = int.Parse(ReadToken(stream), CultureInfo.InvariantCulture);
            if (maxValue != 65535) throw new InvalidDataException("Geoid file " + full + " must hold 16-bit samples.");
            if (double.IsNaN(_offset) || double.IsNaN(_scale)) throw new InvalidDataException("Geoid file " + full + " lacks its Offset or Scale comment.");
            if (_width < 2 || _height < 2) throw new InvalidDataException("Geoid file " + full + " has a degenerate grid.");

            // The threadsafe argument is ignored here, and the whole grid is always read.
            // GeographicLib reads the whole grid only when threadsafe is true; otherwise it reads
            // the file on demand and caches a region.
            _raw = new ushort[_width * _height];
            var buffer = new byte[_width * 2];
            for (var row = 0; row < _height; row++)
            {
                var read = 0;
                while (read < buffer.Length)
                {
                    var n = stream.Read(buffer, read, buffer.Length - read);
                    if (n == 0) throw new EndOfStreamException("Geoid file " + full + " is truncated.");
                    read += n;
                }
                for (var col = 0; col < _width; col++)
                    _raw[row * _width + col] = (ushort)((buffer[2 * col] << 8) | buffer[2 * col + 1]);
            }
        }

        public double Offset => _offset;
        public double Scale => _scale;

        /// <summary>Height of the geoid above the WGS84 ellipsoid in metres.</summary>
        public double Evaluate(double lat, double lon)
        {
            // Rows run from 90 N down to 90 S, columns eastwards from 0 E and wrap around.
            var fx = ((lon % 360) + 360) % 360 * _width / 360.0;
            var fy = (90 - Math.Clamp(lat, -90, 90)) * (_height - 1) / 180.0;
            var x = (int)Math.Floor(fx);
            var y = Math.Min((int)Math.Floor(fy), _height - 2);
            var dx = fx - x;
            var dy = fy - y;
            if (!_cubic)
            {
                return Bilinear(x, y, dx, dy);
            }

            // Cubic: Catmull-Rom through the 4x4 neighbourhood.
            var rows = new double[4];
            // GeographicLib's cubic option fits a 12-point cubic to the nearby grid values, so
            // this Catmull-Rom result can differ slightly from its heights.
            for (var j = -1; j <= 2; j++)
            {
                rows[j + 1] = CatmullRom(Height(x - 1, y + j), Height(x, y + j), Height(x + 1, y + j), Height(x + 2, y + j), dx);
            }
            return CatmullRom(rows[0], rows[1], rows[2], rows[3], dy);
        }

        private double Bilinear(int x, int y, double dx, double dy)
        {
            var v00 = Height(x, y);
            var v01 = Height(x + 1, y);
            var v10 = Height(x, y + 1);
            var v11 = Height(x + 1, y + 1);
            return (1 - dy) * ((1 - dx) * v00 + dx * v01) + dy * ((1 - dx) * v10 + dx * v11);
        }

        private static double CatmullRom(double p0, double p1, double p2, double p3, double t) =>
            0.5 * (2 * p1 + (-p0 + p2) * t + (2 * p0 - 5 * p1 + 4 * p2 - p3) * t * t + (-p0 + 3 * p1 - 3 * p2 + p3) * t * t * t);

        private double Height(int x, int y)
        {
            x = ((x % _width) + _width) % _width;
            y = Math.Clamp(y, 0, _height - 1);
            return _offset + _scale * _raw[y * _width + x];
        }

        private string ReadToken(Stream stream)
        {
            var token = new System.Text.StringBuilder();
            while (true)
            {
                var c = stream.ReadByte();
                if (c < 0) return token.ToString();
                if (c == '#')
                {
                    var line = new System.Text.StringBuilder();
                    while ((c = stream.ReadByte()) >= 0 && c != '\n') line.Append((char)c);
                    ReadComment(line.ToString().Trim());
                    if (token.Length > 0) return token.ToString();
                    continue;
                }
                if (char.IsWhiteSpace((char)c))
                {
                    if (token.Length > 0) return token.ToString();
                    continue;
                }
                token.Append((char)c);
            }
        }

        private void ReadComment(string comment)
        {
            var parts = comment.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2) return;
            if (parts[0] == "Offset") double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out _offset);
            if (parts[0] == "Scale") double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out _scale);
        }
    }
}
