/*
 * Shows or hides the bounding box's Moveable object to follow both the manipulation privilege and
 * the active state. Both property setters go through ActivateBoundingBox, which stores the active
 * flag and toggles the Moveable's GameObject. Granting or revoking privilege therefore also
 * activates or deactivates the box, while setting IsActive leaves the privilege flag unchanged.
 */
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
using CalriNia.ARES.Systems.ObjectInteraction.Selection;
using CalriNia.VeldeLin.Definitions.MRTK.BoundingBox;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using CalriNia.Services.MultiUser;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    /// <summary>
    /// Derivation to handle the MRTK bounding box.
    /// </summary>
    public class BoundingboxHandler : ObjectToPlaceHandler
    {
        #region Fields

        /// <summary>
        /// Has to be assigned in the Inspector: ActivateBoundingBox dereferences it on every
        /// privilege or active-state change and throws NullReferenceException if it is missing.
        /// </summary>
        [SerializeField] private Moveable _moveable;
        
        #endregion

        private bool _hasPrivilege = false;

        #region Properties

        public override bool HasManipulationPrivilege
        {
            get => _hasPrivilege;
            set
            {
                _hasPrivilege = value;
                ActivateBoundingBox(value);
            }
        }

        public override bool IsActive
        {
            get => _isActive;
            set => ActivateBoundingBox(value);
        }
        #endregion

        private void ActivateBoundingBox(bool value)
        {
            _isActive = value;
            _moveable.gameObject.SetActive(value);
        }
    }
}
