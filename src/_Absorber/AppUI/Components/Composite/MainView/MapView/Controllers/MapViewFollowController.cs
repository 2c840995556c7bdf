/*
 * Shows an overlay while another user's view is being followed, and lets a click end following.
 * The overlay starts hidden in OnSerialize. Bind hooks the stop button and any pointer-down on the
 * overlay to StopFollow on the UserFollowManager singleton, and listens for its ViewChanged event,
 * which sets the overlay's colour, client number and visibility. With no UserFollowManager
 * instance, Bind and Unbind do nothing.
 */
using _Absorber.App.Follow;
using _Absorber.AppUI.Builder.Elements.CompoundComponents;
using _Absorber.AppUI.Utility.Style;
using _Absorber.Core.Singleton;
using _Absorber.Core.User;
using _Absorber.Core.Utility.Extensions;
using Ulink.Runtime;
using UnityEngine;

namespace _Absorber.AppUI.Components.Composite.MainView.MapView.Controllers
{
    public class MapViewFollowController : IUlinkController
    {
        private FollowingUserOverlayElement _followUserOverlay;
        public bool RuntimeOnly { get; }

        public void OnSerialize(UnityEngine.UIElements.VisualElement element)
        {
            if (element is FollowingUserOverlayElement followingUserOverlayElement)
            {
                _followUserOverlay = followingUserOverlayElement;
                // Stays hidden until ViewChanged reports a followed user, so an idle map shows no
                // overlay.
                _followUserOverlay.SetVisibility(UnityEngine.UIElements.Visibility.Hidden);
            }
        }

        public void Bind()
        {
            if (MonoBehaviourSingleton<UserFollowManager>.Instance == null)
                return;
            
            if (_followUserOverlay != null)
            {
                _followUserOverlay.StopFollowButton.clicked += ExitFollowMode;
                // A press anywhere on the overlay ends following, not only a press on the stop
                // button.
                _followUserOverlay.RegisterCallback<UnityEngine.UIElements.PointerDownEvent>(OnFrameClicked);
            }
            
            MonoBehaviourSingleton<UserFollowManager>.Instance.ViewChanged += OnViewChanged;
        }

        public void Unbind()
        {
            if (MonoBehaviourSingleton<UserFollowManager>.Instance == null)
                return;
            
            if (_followUserOverlay != null)
            {
                _followUserOverlay.StopFollowButton.clicked -= ExitFollowMode;
                _followUserOverlay.UnregisterCallback<UnityEngine.UIElements.PointerDownEvent>(OnFrameClicked);
            }
            
            MonoBehaviourSingleton<UserFollowManager>.Instance.ViewChanged -= OnViewChanged;
        }

        private void OnViewChanged(NetworkedUserStatus? userStatus, RenderTexture texture)
        {
            if (_followUserOverlay == null)
                return;

            // A status means a user is being followed, so the overlay takes that user's colour and
            // the client number GetLastSegment returns for their platform IP string; no status
            // resets the overlay to clear, empty and hidden.
            if (userStatus.HasValue)
            {
                _followUserOverlay.Color = userStatus.Value.Color;
                _followUserOverlay.ClientNumber = IPExtensions.GetLastSegment(userStatus.Value.Platform.IP.ToString());
                _followUserOverlay.SetVisibility(UnityEngine.UIElements.Visibility.Visible);
            }
            else
            {
                _followUserOverlay.Color = Color.clear;
                _followUserOverlay.ClientNumber = string.Empty;
                _followUserOverlay.SetVisibility(UnityEngine.UIElements.Visibility.Hidden);
            }
        }

        private static void OnFrameClicked(UnityEngine.UIElements.PointerDownEvent evt)
        {
            ExitFollowMode();
        }
        
        /// <summary>
        /// Static because it reaches the follow manager through the singleton; it expects an
        /// instance to exist, which Bind checks before wiring either caller.
        /// </summary>
        private static void ExitFollowMode()
        {
            MonoBehaviourSingleton<UserFollowManager>.Instance.StopFollow();
        }
    }
}
