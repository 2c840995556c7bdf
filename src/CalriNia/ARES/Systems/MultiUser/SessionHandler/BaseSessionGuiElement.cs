/*
 * Shows a session's connection state on a panel. InitializeGuiActions stores the delegate set and
 * then runs the subclass Initialize hook. UpdateConnectionState asks those delegates for a
 * localized label and an icon material for the given state. The label and the icon are optional
 * serialized references and are skipped when unassigned.
 */
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.Services.MultiUser;
using TMPro;
using UnityEngine;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
    public abstract class BaseSessionGuiElement : BasePanelGUIElement
    {
        [SerializeField] private MeshRenderer _connectionStateIcon;
        [SerializeField] private TMP_Text _connectionStateLabel;

        protected abstract void Initialize();
        protected BaseSessionGUIActions GuiActions { get; private set; }
        public MultiUserService MultiUserService { get; set; }

        public virtual void InitializeGuiActions(BaseSessionGUIActions actions)
        {
            GuiActions = actions;
            Initialize();
        }

        /// <summary>
        /// Requires InitializeGuiActions to have run and both lookup delegates to be set, because
        /// neither GuiActions nor the delegates are null-checked.
        /// </summary>
        public virtual void UpdateConnectionState(ConnectionState state)
        {
            var param = GuiActions.GetConnectionStateLocaID(state);
            if (param != null && _connectionStateLabel != null)
            {
                AddLocaIDToLocalizedContent(_connectionStateLabel.gameObject, param);
            }
            var newMat = GuiActions.GetConnectionStateMaterial(state);
            if (_connectionStateIcon != null)
            {
                // The material converts to bool through Unity's object check, so a null material
                // hides the icon rather than drawing it without one.
                _connectionStateIcon.enabled = newMat;
                _connectionStateIcon.sharedMaterial = newMat;
            }
        }
    }
}
