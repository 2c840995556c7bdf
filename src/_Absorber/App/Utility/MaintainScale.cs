/*
 * Each frame, rescales this object locally so that its world scale matches targetScale whatever
 * its parents do.
 */
using UnityEngine;

namespace _Absorber.App.Utility
{
    public class MaintainScale : MonoBehaviour
    {
        [SerializeField] private Vector3 targetScale = Vector3.one;

        void Update()
        {
            if (transform.lossyScale == targetScale)
            {
                return;
            }
            
            // Dividing local by lossy cancels the parents' scale per axis. A local of 1 under a
            // parent of 2 gives a lossy of 2, and with a target of 1 the new local is 1 / 2 * 1 =
            // 0.5.
            transform.localScale = new Vector3(
            transform.localScale.x / transform.lossyScale.x * targetScale.x,
            transform.localScale.y / transform.lossyScale.y * targetScale.y,
            transform.localScale.z / transform.lossyScale.z * targetScale.z);
        }
    }
}
