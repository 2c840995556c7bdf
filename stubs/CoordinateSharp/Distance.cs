// Stand-in for CoordinateSharp's Distance (coordinate library): a length kept in metres.
namespace CoordinateSharp
{
    public class Distance
    {
        public Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }
        public double Kilometers => Meters / 1000.0;
    }
}
