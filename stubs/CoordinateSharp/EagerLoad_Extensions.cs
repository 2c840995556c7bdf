// Stand-in for CoordinateSharp's EagerLoad_Extensions (coordinate library): the optional calculations to run.
namespace CoordinateSharp
{
    public class EagerLoad_Extensions
    {
        public EagerLoad_Extensions() : this(true)
        {
        }

        public EagerLoad_Extensions(bool eager)
        {
            MGRS = eager;
            Solar_Cycle = eager;
            Lunar_Cycle = eager;
            Solar_Eclipse = eager;
            Lunar_Eclipse = eager;
            Solstice_Equinox = eager;
        }

        public bool MGRS { get; set; }
        public bool Solar_Cycle { get; set; }
        public bool Lunar_Cycle { get; set; }
        public bool Solar_Eclipse { get; set; }
        public bool Lunar_Eclipse { get; set; }
        public bool Solstice_Equinox { get; set; }
    }
}
