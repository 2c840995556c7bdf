// Stand-in for CoordinateSharp's EagerLoad (coordinate library): which conversions a Coordinate computes up front.
namespace CoordinateSharp
{
    public class EagerLoad
    {
        public EagerLoad() : this(true)
        {
        }

        public EagerLoad(bool eager)
        {
            Celestial = eager;
            UTM_MGRS = eager;
            Cartesian = eager;
            ECEF = eager;
            GEOREF = eager;
            WebMercator = eager;
            Extensions = new EagerLoad_Extensions(eager);
        }

        public bool Celestial { get; set; }
        public bool UTM_MGRS { get; set; }
        public bool Cartesian { get; set; }
        public bool ECEF { get; set; }
        public bool GEOREF { get; set; }
        public bool WebMercator { get; set; }
        public EagerLoad_Extensions Extensions { get; set; }
    }
}
