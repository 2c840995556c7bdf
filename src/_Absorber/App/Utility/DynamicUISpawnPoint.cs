/*
 * On every enable, places this object cameraSpawnOffset units ahead of the main camera; a zero or
 * negative offset leaves it where it is.
 */
using UnityEngine;

namespace _Absorber.App.Utility
{
    public class DynamicUISpawnPoint : MonoBehaviour
    {
        [SerializeField] private float cameraSpawnOffset = 0.3f;

        private void OnEnable()
        {
            if (cameraSpawnOffset > 0f)
            {
                transform.position = Camera.main.transform.position + Camera.main.transform.forward * cameraSpawnOffset;
            }
        }
    }
}
