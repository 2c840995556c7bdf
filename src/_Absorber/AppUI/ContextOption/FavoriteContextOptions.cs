/*
 * Supplies context-menu entries that edit, delete or navigate to a saved favorite place, each
 * built on a base whose context is an optional NamedLocation. Each action also has a pin variant
 * that wraps an instance of it and runs the same logic from a map locatable, by pulling the cached
 * NamedLocation off the locatable and handing it to the wrapped option. Edit and delete show an
 * error popup when no favorite is set, while navigate does nothing.
 */
using System;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Popup;
using _Absorber.Core.Utility.Audio;
using _Absorber.Infrastructure.Managers.Network.FavoritePlaces;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Popup;
using _Absorber.Infrastructure.UI.ContextMenu;
using Doozy.Runtime.Signals;
using static Doozy.Runtime.Signals.StreamId;
using UnityEngine;

namespace _Absorber.AppUI.ContextOption
{
    /// <summary>
    /// The options report themselves active and valid whatever the context, so each action has to
    /// handle a missing favorite itself when run.
    /// </summary>
    [Serializable]
    public abstract class FavoriteContextOption : ContextMenuOption<NamedLocation?>
    {
        public override bool IsActive => true;
        public override bool IsValid => true;

        public override void SetContext(NamedLocation? context) => _context = context;
    }

    #region Edit

    [Serializable]
    public class FavoritePinContextOption<T> : MapLocatableContextOption where T : FavoriteContextOption, new()
    {
        /// <summary>
        /// Created on first access through BaseOption and then reused, so the wrapper keeps one
        /// inner option; the new() constraint lets Activator build it.
        /// </summary>
        private T? _baseOption;
        private T BaseOption => _baseOption ??= Activator.CreateInstance<T>();

        public sealed override bool IsActive => BaseOption.IsActive;
        public sealed override bool IsValid => BaseOption.IsValid;

        public sealed override void SetContext(Infrastructure.Managers.MapLocatables.Locatable.UniversalMapLocatable context)
        {
            // A locatable with no cached NamedLocation, or a null one, sets the inner context to
            // null, which sends edit and delete into their error popup and makes navigate do
            // nothing.
            if (!context.TryGetMapLocatableCachedValue<NamedLocation>(out var location) || location == null)
            {
                BaseOption.SetContext(null);
                return;
            }

            BaseOption.SetContext(location.LastKnownValue);
        }

        /// <summary>
        /// State and activation go straight to the inner option; these members are sealed so the
        /// concrete pin classes cannot override them.
        /// </summary>
        public sealed override bool GetCurrentState() => BaseOption.GetCurrentState();
        protected sealed override void ActivateOptionInternal(bool state) => BaseOption.ActivateOption(state);
    }
    
    [Serializable]
    public class EditFavoriteContextOption : FavoriteContextOption
    {
        public override bool IsActive => true;

        protected override void ActivateOptionInternal(bool state)
        {
            if (!_context.HasValue)
            {
                var title = Locale_MenuTitles.NoFavoriteSelected;
                var message = Locale_Warnings.MissingFavoriteEdit;

                new MessagePopup()
                    .SetContent(message)
                    .SetTitle(title)
                    .SetDuration(PopupDuration.Regular)
                    .SetOkButton("Ok")
                    .SetMessageType(PopupMessageType.Error)
                    .Show();

                return;
            }

            // The whole nullable context is sent on the stream that opens the favorites editor;
            // the state argument is not used here.
            Signal.Send(StreamId.DataStream.OpenFavoritesEditor, _context);
        }
    }

    [Serializable]
    public class FavoritePinEditContextOption : FavoritePinContextOption<EditFavoriteContextOption> { }
    #endregion

    #region Delete

    [Serializable]
    public class DeleteFavoriteContextOption : FavoriteContextOption
    {
        public override bool IsActive => true;

        protected override void ActivateOptionInternal(bool state)
        {
            if (!_context.HasValue)
            {
                var title = Locale_MenuTitles.NoFavoriteSelected;
                var message = Locale_Warnings.MissingFavoriteDelete;

                new MessagePopup()
                    .SetContent(message)
                    .SetTitle(title)
                    .SetDuration(PopupDuration.Regular)
                    .SetOkButton("Ok")
                    .SetMessageType(PopupMessageType.Error)
                    .Show();

                return;
            }

            // Copied into a local before the popup so the OK callback deletes the favorite that
            // was shown, even if the option gets a new context while the prompt is open.
            var currentData = _context!.Value;

            new MessagePopup()
                .SetContent(LocalizationExtensions.WithArguments(Locale_Messages.DeleteString, new[] { currentData.Name.ToString() }))
                .SetTitle(Locale_Messages.DeleteFavorite)
                .SetOkButton(Locale_Buttons.Delete)
                .PerformOnOk(() =>
                {
                    // If the favorite is no longer in the manager when OK is pressed, for example
                    // after it was already removed, neither removal nor sound happens.
                    if (!FavoritePlacesManager.Instance.Contains(currentData))
                        return;

                    FavoritePlacesManager.Instance.Remove(currentData);
                    StaticAudioClipLookup.PlayClip(AudioClipType.RemoveItem);
                })
                .SetCancelButton("Cancel")
                .Show();
        }
    }

    [Serializable]
    public class FavoritePinDeleteContextOption : FavoritePinContextOption<DeleteFavoriteContextOption> { }
    #endregion

    #region Navigate

    [Serializable]
    public class NavigateToFavoriteContextOption : FavoriteContextOption
    {
        public override bool IsActive => true;

        protected override void ActivateOptionInternal(bool state)
        {
            // Only an activation with state true moves the map.
            if (state is false)
                return;

            if (_context is not { } namedLocation)
                return;

            // Asks the server by RPC for a smooth move to the favorite's stored latitude,
            // longitude and zoom.
            ActiveMap.NetworkRPC.UpdateMapLocationSmooth_ServerRPC(namedLocation.Latitude, namedLocation.Longitude, namedLocation.Zoom);
        }
    }

    [Serializable]
    public class FavoritePinNavigateContextOption : FavoritePinContextOption<NavigateToFavoriteContextOption> { }
    #endregion
}
