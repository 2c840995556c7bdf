/*
 * Defines a configuration asset for the user actions history service, which can be created from
 * Unity's Create asset menu.
 */
using CalriNia.VeldeLin.Core.Services;
using UnityEngine;

namespace CalriNia.Services.UserActionsHistoryService {
    [CreateAssetMenu(menuName = "CalriNia/Services/User Actions History Service/User Actions History Service Configuration", fileName = "CalriNiaUserActionsHistoryServiceConfiguration", order = 10)]
    public class CalriNiaUserActionsHistoryServiceConfiguration : BaseCalriNiaUserActionsHistoryServiceConfiguration {

        #region Serialized Members

        /// <summary>
        /// Serialized so the value can be set in the Unity Inspector and stored with the asset.
        /// </summary>
        [SerializeField]
        [Tooltip("How many undo steps will be remembered")]
        public int UndoSteps;

        #endregion
        
    }
}
