using System.Linq;
using CalriNia.ARES.Systems.IsarIntegration;
using CalriNia.Services.SpectatorHelpers;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;
using Zenject;

namespace Tests.Utilities
{
    /// <summary>013/016: the Spectator View settings loader in the running ARES app (CalnoDex's settings provider).</summary>
    [Collection(AresAppCollection.Name)]
    public class SpectatorViewTests
    {
        private readonly AresAppFixture _app;
        public SpectatorViewTests(AresAppFixture app) => _app = app;

        [Fact]
        public void WithoutAPortSetting_TheDefault10090GoesToTheFacade_AndTheMachinesAddressesArePublishedWithIt()
        {
            Assert.True(_app.AllServicesInitialized);
            // The bindings of 016 SpectatorView_Installer (not in the build yet: its platform-switch
            // subscriber needs 035's XrLoaderSwitchEvents), in a sub-container of the scene's.
            var spectator = _app.Session.Container.CreateSubContainer();
            var facadePrefab = Engine.CreatePrefab("SpectatorViewFacade");
            facadePrefab.AddComponent<SpectatorView_Facade>();
            spectator.Bind<SpectatorView_Facade>().FromComponentInNewPrefab(facadePrefab).UnderTransformGroup("SpectatorView").AsSingle().NonLazy();
            spectator.BindInterfacesAndSelfTo<SpectatorViewSettingsLoader>().FromNewComponentOnNewGameObject().UnderTransformGroup("SpectatorView").AsSingle().NonLazy();
            var loader = spectator.Resolve<SpectatorViewSettingsLoader>();
            var facade = spectator.Resolve<SpectatorView_Facade>();
            try
            {
                Assert.Same(loader, spectator.Resolve<ISpectatorViewSettingsProvider>());
                Assert.Equal(10090, loader.GetCurrentConnectionPort());
                loader.LoadPortSetting();
                Assert.Equal(10090, facade.SignalingPort);

                // The addresses are read off the main thread right after Start, then every 10 s; each
                // refresh hands the facade a new list.
                var initial = facade.AvailableIpAddresses;
                Assert.True(_app.Session.TickUntil(() => facade.AvailableIpAddresses != initial, 10));
                var expected = IsarOverlayHelper.GetIPContainers().Select(ip => $"{ip.IPAddress}:10090 - {ip.NetworkInterfaceName}");
                Assert.Equal(expected, facade.AvailableIpAddresses);
            }
            finally
            {
                Object.Destroy(loader.gameObject);
                Object.Destroy(facade.gameObject);
                Object.Destroy(facadePrefab);
                _app.Session.Tick();
            }
        }
    }
}
