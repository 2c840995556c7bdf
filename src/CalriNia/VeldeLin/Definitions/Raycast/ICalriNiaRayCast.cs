using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.Raycast
{
    /// <summary>
    /// Ray and overlap queries against the objects under the given roots.
    /// </summary>
    public interface ICalriNiaRayCast
    {
        /// <summary>
        /// Prepares the objects under the roots for the queries; progress is reported through progressFeedback.
        /// </summary>
        void InitializeColliders(List<Transform> rootTransforms, EventHandler<SelectionPreparationEventArgs> progressFeedback);

        bool RayCastAll(Ray ray, float distance, out Transform[] result);

        bool RayCast(Ray ray, float distance, out CalriNiaRayCastHit result);

        bool OverlapSphere(Vector3 position, float radius, out Transform[] result);

        bool OverlapBox(Vector3 position, Vector3 extends, Quaternion rotation, out Transform[] result);
    }
}
