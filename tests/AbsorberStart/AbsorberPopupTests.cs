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
