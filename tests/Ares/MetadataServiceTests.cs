/*
 * Checks that the metadata provider service resolved through CalnoDex is the concrete Calrinia
 * implementation, and that the scene's MetadataManager, resolved from the session container, later
 * holds that same instance.
 */
using CalriNia.ARES.Systems.Hierarchy;
using CalriNia.Services.MetadataProviderService;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using Tests.CalriNiaServices;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// The metadata provider service the CalnoDex configuration enables: the scene's metadata manager finds it at start.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class MetadataServiceTests
    {
        private readonly AresAppFixture _app;
        public MetadataServiceTests(AresAppFixture app) => _app = app;

        [Fact]
        public void TheMetadataManagerFindsTheConfiguredProviderService()
        {
            Assert.True(_app.AllServicesInitialized);
            var service = CalnoDex.GetService<ICalriNiaMetadataProviderService>();
            Assert.IsType<CalriniaMetadataProviderService>(service);
            var manager = _app.Session.Container.Resolve<MetadataManager>();
            // The manager picks the service up some frames after start, so this polls up to the
            // limit before comparing references.
            Assert.True(_app.Session.TickUntil(() => manager.MetadataProviderService != null, 10));
            Assert.Same(service, manager.MetadataProviderService);
        }
    }
}
