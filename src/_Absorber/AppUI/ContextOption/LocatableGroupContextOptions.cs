/*
 * Provides context-menu entries for a map locatable that is a grouping: one ungroups it at once,
 * the other asks for confirmation and then destroys it, both through the networked grouping
 * manager. The context is cast to LocatableGrouping, so either action does nothing when the
 * locatable is not a grouping.
 */
using _Absorber.Core.Network;
using _Absorber.Core.Popup;
using _Absorber.Core.Utility.Audio;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.MapLocatables.Grouping;
using _Absorber.Infrastructure.Popup;
using _Absorber.Infrastructure.UI.ContextMenu;
using JetBrains.Annotations;
using Unity.Netcode;

namespace _Absorber.AppUI.ContextOption
{
    public abstract class LocatableGroupContextOption : ContextMenuOption<UniversalMapLocatable>
    {
        protected NetworkObject NetworkObject;
        protected LocatableGrouping? _grouping;
        public override bool IsActive => true;
        public override bool IsValid => _grouping != null;

        public override void SetContext(UniversalMapLocatable grouping)
        {
            _context = grouping;
            _grouping = grouping as LocatableGrouping;
            // The NetworkObject is read from the locatable's bridge whether or not the cast above
            // succeeded.
            NetworkObject = grouping.NetworkBridge.NetworkObject;
        }
    }

    [UsedImplicitly]
    public class DegroupGroupingContextOption : LocatableGroupContextOption
    {
        /// <summary>
        /// Ungroups with no confirmation popup, passing true to DestroyGroup where the destroy
        /// option passes false.
        /// </summary>
        protected override void ActivateOptionInternal(bool state)
        {
            if (_grouping == null)
                return;

            // Rather than check if the client owns it ourselves, we use the server for that...
            AbsorberNetworkSingleton<LocatableGroupingManager>.Instance.DestroyGroup(_grouping.GroupingBridge, true);
        }
    }

    [UsedImplicitly]
    public class DestroyGroupingContextOption : LocatableGroupContextOption
    {
        protected override void ActivateOptionInternal(bool state)
        {
            if (_grouping == null)
                return;

            
            new MessagePopup()
                .SetContent(Locale_Warnings.DeleteGroup)
                .SetTitle(Locale_MenuTitles.DestroyGroup)
                .SetCancelButton("Cancel")
                .SetOkButton(Locale_Buttons.Delete)
                .PerformOnOk(OnDelete)
                .Show();
        }

        /// <summary>
        /// Runs only from the popup's OK button, after ActivateOptionInternal has checked that
        /// _grouping is set, which the null-forgiving access relies on.
        /// </summary>
        private void OnDelete()
        {
            AbsorberNetworkSingleton<LocatableGroupingManager>.Instance.DestroyGroup(_grouping!.GroupingBridge, false);
            StaticAudioClipLookup.PlayClip(AudioClipType.RemoveItem);
        }
    }
}
