using System.Linq;
using _Absorber.Core.Config;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Popup;
using _Absorber.Infrastructure.Popup;
using _Absorber.MRTK2App.UI.Popup;
using _Absorber.MRTK2App.UI.Popup.Handler;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.AbsorberStart
{
    /// <summary>030's popups through the Doozy popup stream, shown by the XR popup creator of `player absorber`.</summary>
    public partial class AbsorberStartTests
    {
        [Fact]
        public void PopupRequestsOnTheDoozyStreamOpenXrPopupsAndCloseAllClosesThem()
        {
            var session = StartHostWithMap();
            var area = GameObject.Find("PopupArea").transform;

            // A message without buttons shows its text in the buttonless layout.
            var notice = new MessagePopup { Content = "Map loaded" };
            notice.SetMessageType(PopupMessageType.Info);
            notice.Show();
            Assert.True(session.RunUntil(() => notice.IsShowing), "the popup did not open");
            var shown = Assert.Single(area.GetComponentsInChildren<MessagePopupMRTKHandler>());
            Assert.Equal("Map loaded", shown.transform.Find("ButtonlessMessage").GetComponent<TextMeshPro>().text);
            Assert.True(shown.transform.Find("ButtonlessMessage").gameObject.activeSelf);
            Assert.False(shown.transform.Find("Buttons").gameObject.activeSelf);

            // A question with an ok button shows the buttons.
            var question = new MessagePopup { Content = "Save the scene?" };
            question.SetOkButton("Save");
            question.Show();
            Assert.True(session.RunUntil(() => question.IsShowing && area.GetComponentsInChildren<MessagePopupMRTKHandler>().Length == 2));
            var asked = area.GetComponentsInChildren<MessagePopupMRTKHandler>().Single(p => p != shown);
            Assert.Equal("Save", asked.transform.Find("Buttons/okButton").GetComponent<TextMeshPro>().text);
            Assert.False(asked.transform.Find("Buttons/cancelButton").gameObject.activeSelf);

            // The app closes every popup from inside a frame (as on the switch to UI-client mode).
            Engine.MainThreadContext.Post(_ => PopupExtensions.CloseAllPopups(), null);
            Assert.True(session.RunUntil(() => !notice.IsShowing && !question.IsShowing && area.childCount == 0), "the popups stayed open");

            // A timed notice closes when its time is up, and the app's UI hears that a popup closed.
            var closed = new System.Collections.Generic.List<object>();
            AbsorberUIEventHandler.Instance.SubscribeToEvent(EventUIType.PopupClose, e => closed.Add(e.Data));
            var timed = new MessagePopup { Content = "Scene saved" };
            timed.SetDuration(PopupDuration.Short);
            timed.Show();
            Assert.True(session.RunUntil(() => timed.IsShowing), "the timed popup did not open");
            var timedPopup = Assert.Single(area.GetComponentsInChildren<MessagePopupMRTKHandler>());
            Assert.True(session.RunUntil(() => area.childCount == 0, 5), "the timed popup stayed");
            Assert.Same(timedPopup, Assert.Single(closed));

            // A timed question the user answers before its time is up: the timer then finds it gone and closes nothing more.
            var answered = new MessagePopup { Content = "Save the scene?" };
            answered.SetOkButton("Save");
            answered.SetDuration(PopupDuration.Short);
            answered.Show();
            Assert.True(session.RunUntil(() => answered.IsShowing), "the timed question did not open");
            XrHand.Press(Assert.Single(area.GetComponentsInChildren<MessagePopupMRTKHandler>()).gameObject, "Buttons/okButton");
            Assert.True(session.RunUntil(() => area.childCount == 0), "the answered question stayed");
            session.RunUntil(() => false, 2);
            Assert.Single(closed);
            Assert.DoesNotContain(Faults(), fault => fault.Contains(nameof(MRTKPopupCreator)));
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheXrPopupsArePutAwayWhileTheClientModeIsUsableAndComeBackWhenItLeavesIt()
        {
            var session = StartHostWithMap();
            var creator = Object.FindObjectOfType<MRTKPopupCreator>().gameObject;

            // The client mode turns usable: the XR popup creator is put away.
            AbsorberUIEventHandler.Instance.InvokeEvent(EventUIType.ClientModeChanged, ApplicationMode.XRClient | ApplicationMode.Usable);
            Assert.True(session.RunUntil(() => !creator.activeSelf), "the popup creator stayed");

            // Back in the plain XR mode, it comes back and shows a popup asked for.
            AbsorberUIEventHandler.Instance.InvokeEvent(EventUIType.ClientModeChanged, ApplicationMode.XRClient);
            Assert.True(session.RunUntil(() => creator.activeSelf), "the popup creator did not come back");
            var notice = new MessagePopup { Content = "Map loaded" };
            notice.Show();
            Assert.True(session.RunUntil(() => notice.IsShowing), "the popup did not open");
            Assert.Single(creator.GetComponentsInChildren<MessagePopupMRTKHandler>());
            Assert.Equal(0, session.Quit());
        }
    }
}
