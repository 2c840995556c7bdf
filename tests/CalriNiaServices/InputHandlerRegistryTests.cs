/*
 * Checks that the input handler provider created the configured global pointer handler as a
 * component under the session's input handler mediator, and that a lookup by its interface finds
 * exactly that instance.
 */
using CalriNia.Services.InputService;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.InputService;
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;
using Xunit;

namespace Tests.CalriNiaServices
{
    [Collection(AresAppCollection.Name)]
    public class InputHandlerRegistryTests
    {
        private readonly AresAppFixture _app;
        public InputHandlerRegistryTests(AresAppFixture app) => _app = app;

        [Fact]
        public void ConfiguredGlobalHandlerIsInstantiatedUnderTheMediatorAndFoundByItsInterfaces()
        {
            Assert.True(_app.AllServicesInitialized);
            var provider = CalnoDex.GetService<ICalriNiaInputHandlerProvider>();
            Assert.True(provider.AreInputHandlersInitialized);

            var handlers = provider.GetInputHandlers<ICalriNiaGlobalPointerInputHandler>();
            // Assert.Single also fails on a null result, so a missing registration fails here
            // rather than at the type check.
            var handler = Assert.Single(handlers);
            var component = Assert.IsType<CalriNiaGlobalPointerInputHandler>(handler);
            // The handler's transform parent must be the mediator's own transform, not just
            // somewhere in the scene.
            Assert.Equal(_app.Session.InputHandlerMediator.transform, component.transform.parent);
            // A handler type nothing was registered under gives null (callers check for it).
            Assert.Null(provider.GetInputHandlers<IMixedRealitySpeechHandler>());
        }
    }
}
