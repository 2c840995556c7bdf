using UnityEngine;

namespace CalriNia.Services.SpectatorHelpers
{
    public partial class SpectatorView_Installer
    {
        /// <summary>
        /// Name of the scene root object that holds the Spectator View objects.
        /// </summary>
        private const string SPECTATOR_VIEW_TRANFORM_GROUPT = "SpectatorView";

        /// <summary>
        /// The prefab that carries the SpectatorView_Facade.
        /// </summary>
        [SerializeField] private GameObject SpectatorViewFacade;
    }
}
