using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService;
using CalriNia.VeldeLin.Definitions.Transforms;
using CalriNia.Services.HierarchyService;
using UnityEngine;

namespace CalriNia.VeldeLin.Core.Services
{
    /// <summary>
    /// Each manipulation is keyed by the int toolId that StartManipulation returns through its out
    /// parameter. Pass that id to UpdateManipulation and EndManipulation. C# requires toolId to be
    /// assigned even when StartManipulation returns false, so check the bool before using the id.
    /// </summary>
    public interface ICalriNiaManipulationService : IVeldeLinService
    {
        /// <summary>
        /// The delegate types are nested in ManipulationService, so this interface depends on that
        /// type.
        /// </summary>
        public event CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService.ManipulationStartedEvent BeforeManipulationStart;
        /// <summary>
        /// The Before prefix on both events names their timing relative to the start and end of a
        /// manipulation.
        /// </summary>
        public event CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService.ManipulationEndedEvent BeforeManipulationEnd;

        /// <summary>
        /// Gets or sets a list of objects that are locked by reference and therefore fail all critical attempts to change them.
        /// </summary>
        List<Transform> LockObjects { get; set; }

        /// <summary>
        /// Updates the internally tracked initial transform values for a specific object.
        /// </summary>
        void UpdateOriginalTransform(Transform obj);

        /// <summary>
        /// Updates the internally tracked initial transform values for multiple transforms.
        /// </summary>
        void UpdateOriginalTransforms(ICollection<Transform> transforms);

        /// <summary>
        /// Starts a manipulation using a specific manipulation context.
        /// </summary>
        /// <param name="manipulationArgs">Arguments of the initially performed manipulation</param>
        bool StartManipulation(out int toolId, CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService.ManipulationArgs manipulationArgs, CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService.ManipulationEventArgs args, object sender, System.Action afterManipulationEnded = null);

        /// <summary>
        /// Updates a manipulation.
        /// </summary>
        void UpdateManipulation(int toolId, CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService.ManipulationEventArgs args);

        /// <summary>
        /// Forces the end of a manipulation.
        /// </summary>
        void EndManipulation(int toolId);

        /// <summary>
        /// Reset all user manipulations to their initially tracked transform values.
        /// </summary>
        /// <param name="before">Transform stats of all manipulated transforms prior to the reset.</param>
        /// <param name="after">Transform stats of all manipulated transforms after to the reset.</param>
        void ResetAllManipulations(out List<TransformInfo> before, out List<TransformInfo> after);

        /// <summary>
        /// Marks transforms as manipulated and sends a network event.
        /// </summary>
        void MarkAsManipulated(List<TransformInfo> infos);

        /// <summary>
        /// Configures tree elements if the local tree is updated.
        /// </summary>
        void OnHierarchyTreeAdded(List<Transform> roots, HierarchyTree tree);

        /// <summary>
        /// Configures tree elements if the local tree was removed.
        /// </summary>
        void OnBeforeHierarchyTreeRemoved(HierarchyTree tree);
    }
}
