/*
 * On Initialize, fetches the general cloud service from CalnoDex, keeps it in a field and asks it
 * to prefilter its custom services.
 */
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Services;
using Zenject;

namespace CalriNia.ARES.Systems.Import.CloudLoader
{
    public class CloudMediator : BaseCalnoDexMediator
    {
        private ICalriNiaGeneralCloudService _generalCloudService;

        public override void Initialize()
        {
            _generalCloudService = CalnoDex.GetService<ICalriNiaGeneralCloudService>();
            _generalCloudService.PrefilterCustomServices();
        }
    }
}
