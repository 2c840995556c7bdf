// Own code (missing from the first commit, written from AbsorberOnlineMapsController's calls): an Online
// Maps map type that stands for one of the app's texture tile services.
using _Absorber.Infrastructure.Maps.Services;

namespace _Absorber.Infrastructure.Maps.OnlineMaps.Extern
{
    public class OnlineMapsServiceMapType : OnlineMapsProvider.MapType
    {
        public OnlineMapsServiceMapType(string id, TextureTileService service) : base(id)
        {
            Service = service;
        }

        public TextureTileService Service { get; }
    }
}
