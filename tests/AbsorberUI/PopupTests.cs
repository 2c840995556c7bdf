using System.Diagnostics;
using System.Threading;
using _Absorber.AppUI.Builder.Elements.Popup;
using _Absorber.AppUI.Controllers.Popup;
using _Absorber.AppUI.UIBuilder.Popup;
using _Absorber.Core.Popup;
using _Absorber.Infrastructure.Popup;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

namespace Tests.AbsorberUI
{
    // The popup view (018) takes the app's popup requests from the Doozy popup stream.
    [Collection(UiEngineCollection.Name)]
    public class PopupTests : UiEngineTest
    {
        [Fact]
        public void AMessagePopupOpensOnThePopupViewClosesOnOkAndATimedOneClosesWhenItsTimeIsUp()
        {
            var root = PopupView();

            int ok = 0;
            var message = new MessagePopup();
            message.PerformOnOk(() => ok++);
            message.Show();
            Frames();

            var element = root.Q<MessagePopupElement>();
            Assert.NotNull(element);
            Assert.IsType<MessagePopupController>(element.userData);
            Assert.True(message.IsShowing);

            // Asking again for the same popup does not stack a second one.
            message.Show();
            Frames();
            Assert.Single(root.Query<MessagePopupElement>().ToList());

            Submit(element.Footer.OkButton);
            Assert.Equal(1, ok);
            Assert.False(message.IsShowing);
            Assert.Null(element.parent);

            var timed = new MessagePopup();
            timed.SetDuration(PopupDuration.Short);
            timed.Show();
            Frames();
            var timedElement = root.Q<MessagePopupElement>();
            Assert.NotNull(timedElement);

            var clock = Stopwatch.StartNew();
            while (timedElement.parent != null && clock.ElapsedMilliseconds < 4000)
            {
                Engine.Tick(0.02f);
                Thread.Sleep(10);
            }
            Assert.Null(timedElement.parent);
            Assert.InRange(clock.ElapsedMilliseconds, 800, 4000);
        }
    }
}
