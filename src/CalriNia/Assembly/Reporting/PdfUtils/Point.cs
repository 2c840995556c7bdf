// ReSharper disable ArrangeAccessorOwnerBody
namespace CalriNia.Assembly.Reporting.PdfUtils
{
    /// <summary>
    /// Mutable pair of coordinates in centimetres that the PDF wrapper scales to points when
    /// drawing.
    /// </summary>
    public class Point
    {
        public double X { get; set; }
        public double Y { get; set; }

        public Point(double x, double y)
        {
            this.X = x;
            this.Y = y;
        }
    }
}
