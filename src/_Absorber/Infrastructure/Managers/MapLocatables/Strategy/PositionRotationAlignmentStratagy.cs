/*
 * Records the GameObject's position and rotation when a manipulation starts and when it ends. At
 * the end, if a scene is loaded, it hands that final pose to AlignmentAdjustmentManager to align
 * the world.
 */
using Microsoft.Extensions.Logging;
using UnityEngine;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Managers.Scene;
using _Absorber.Core.Managers.Session;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.AlignmentAdjustment;

// ReSharper disable once CheckNamespace
namespace _Absorber.Infrastructure.Managers.MapLocatables.Strategy
{
    public class PositionRotationAlignmentStratagy : MonoBehaviour, ISessionComponent
    {
        private Vector3 _origin;
        private Quaternion _rotation;
        
        public void OnManipStart()
        {
            _origin = transform.position;
            _rotation = transform.rotation;
        }

        public void OnManipEnd()
        {
            _origin = transform.position;
            _rotation = transform.rotation;
            
            if(SceneState.IsSceneLoaded)
                AlignmentAdjustmentManager.Instance.AlignWorld(_origin, _rotation, true);
        }
        
        /// <summary>
        /// Init and CleanUp are empty implementations of the session component contract.
        /// </summary>
        public void Init()
        {
        }

        public void CleanUp()
        {
        }

        private void PlaceObject(AbsorberUIEventData arg)
        {
            // Only a boolean true payload moves the object; any other data is ignored.
            if (arg.Data is bool toggle && toggle)
            {
                PlaceObject();
            }
        }

        private void PlaceObject()
        {
            var cam = UnityEngine.Camera.main.transform;
            // Moves the parent, not this object, to one unit along the main camera's forward
            // direction.
            var desiredPos = cam.position + cam.forward * 1f;
            transform.parent.position = desiredPos;
        }
    }
}
