/*
 * Trigger volume that marks a cleaning rag as docked when it enters and undocks it when it leaves,
 * keeping a reference to the rag in between.
 */
using UnityEngine;

namespace CalriNia.Assembly.Tools.Wiping
{
    [SelectionBase]
    public class CleaningRagDock : MonoBehaviour
    {
        #region Properties

        public CleaningRag DockedCleaningRag { get; private set; }

        #endregion

        #region Methods

        #region Unity Methods

        private void OnTriggerEnter(Collider other)
        {
            if (other.TryGetComponent(out CleaningRag cleaningRag))
            {
                // A later rag that enters replaces this reference.
                DockedCleaningRag = cleaningRag;
                DockedCleaningRag.IsDocked = true;

                Debug.Log($"Cleaning Rag \"{cleaningRag.name}\" entered this Dock", gameObject);
            }
        }

        private void OnTriggerExit(Collider other)
        {
            // The identity check keeps the docked rag when some other rag leaves the trigger.
            if (other.TryGetComponent(out CleaningRag cleaningRag) && cleaningRag == DockedCleaningRag)
            {
                DockedCleaningRag.IsDocked = false;
                DockedCleaningRag = null;

                Debug.Log($"Cleaning Rag \"{cleaningRag.name}\" exited this Dock", gameObject);
            }
        }

        #endregion

        #endregion
    }
}
