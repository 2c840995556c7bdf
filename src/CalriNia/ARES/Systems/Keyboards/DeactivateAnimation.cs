using UnityEngine;

namespace CalriNia.ARES.Systems.Keyboards
{
    /// <summary>
    /// Deactivates rather than destroys, so the same keyboard object can be enabled again.
    /// </summary>
    public class DeactivateAnimation : MonoBehaviour
    {
        /// <summary>
        /// Deactivates the gameobject this script belongs to. Called by an animation.
        /// </summary>
        public void Deactivate()
        {
            gameObject.SetActive(false);
        }
    }
}
