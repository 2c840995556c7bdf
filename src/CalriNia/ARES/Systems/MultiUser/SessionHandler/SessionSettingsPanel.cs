/*
 * Settings panel element that holds four serialized toggle actions; its Initialize is empty, so
 * nothing is wired here.
 */
using CalriNia.VeldeLin.Definitions.UserInterface;
using UnityEngine;
using UnityEngine.Events;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
    public class SessionSettingsPanel : BaseSessionGuiElement
    {
        [SerializeField]
        private CalriNiaAction _autoShareToggle;
        [SerializeField]
        private CalriNiaAction _autoReceiveToggle;
        [SerializeField]
        private CalriNiaAction _showAvatarToggle;
        [SerializeField]
        private CalriNiaAction _showAvatarNameToggle;

        protected override void Initialize()
        {
        }
    }
}
