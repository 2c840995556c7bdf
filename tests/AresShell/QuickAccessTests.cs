using CalriNia.ARES.Systems.QuickAccess;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.AresShell
{
    /// <summary>
    /// The quick-access hand menu, opened as a raised palm opens it: the menu its controller instantiates is injected (it asks
    /// its mediator whether view distance is on as it starts) and, started, hides its view-distance row off a HoloLens 2.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class QuickAccessTests
    {
        private readonly AresAppFixture _app;
        public QuickAccessTests(AresAppFixture app) => _app = app;

        [Fact]
        public void TheMenuIsInjectedAndStartsHidingTheViewDistanceRowOffAHoloLens()
        {
            Assert.True(_app.AllServicesInitialized);
            var quickAccess = Object.FindObjectOfType<QuickAccessMenuMediator>();
            Assert.True(_app.Session.WaitUntilInitialized(quickAccess));
            try
            {
                _app.Session.InFrame(quickAccess.OpenGUI);
                _app.Session.Tick(2);
                var menu = Object.FindObjectOfType<QuickAccessMenu>();
                Assert.NotNull(menu);
                Assert.False(menu.transform.Find("quickAccessBasePanel/viewDistanceModePanel").gameObject.activeSelf);
            }
            finally
            {
                _app.Session.InFrame(quickAccess.CloseGUI);
            }
        }
    }
}
