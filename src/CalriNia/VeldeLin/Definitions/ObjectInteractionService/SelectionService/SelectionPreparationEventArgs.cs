/*
 * Progress report for preparing objects before selection.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService
{
    public class SelectionPreparationEventArgs : System.EventArgs
    {
        public readonly List<Transform> PreparedObjects;
        public float Progress;
        public bool isDone;

        public SelectionPreparationEventArgs(List<Transform> preparedObject, float progress)
        {
            PreparedObjects = preparedObject;
            Progress = progress;
            // Computed once, here. Values close to 1, such as 0.9999999, count as done, and later
            // changes to Progress do not update isDone.
            isDone = Mathf.Approximately(progress, 1f);
        }
    }
}
