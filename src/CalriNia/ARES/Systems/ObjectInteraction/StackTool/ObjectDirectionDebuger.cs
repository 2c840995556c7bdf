/*
 * Draws editor gizmo lines from this object toward the main camera and along its up, forward and
 * right axes. It prints a message when the camera sits within 5 degrees of the forward axis.
 */
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.StackTool
{
    public class ObjectDirectionDebuger : MonoBehaviour
    {
        public Vector3 FinalPositionUp;
        public Vector3 FinalPositionDown;
        public Vector3 FinalPositionRight;
        public float angle;
        public Vector3 CurrentBounds = Vector3.one;
        public Vector3 OtherBounds = Vector3.one;
        public CameraToObjectDirection upCameraToObject = new CameraToObjectDirection();
        public CameraToObjectDirection forwardCameraToObject = new CameraToObjectDirection();
        public CameraToObjectDirection rightCameraToObject = new CameraToObjectDirection();

        private void OnDrawGizmos()
        {

            // Camera.main is null when no camera is tagged MainCamera, and this line then throws.
            Transform cam = Camera.main.transform;
            Vector3 cameraToObjectCenter = cam.position - transform.position;

            // The camera vector is not normalized, so the black line runs twice the camera
            // distance: a camera 3 units away gives a 6 unit line.
            DrawHelperAtCenter(cameraToObjectCenter, Color.black, 2f);
            
            DrawHelperAtCenter(transform.up, Color.green, 2.0f);
            DrawHelperAtCenter(transform.forward, Color.blue, 2.0f);
            DrawHelperAtCenter(transform.right, Color.red, 2.0f);

            Vector3 cameraToObject = cam.position - transform.position;
            // Vector3.Angle gives 0 to 180 degrees between the two vectors, and the result is kept
            // in the public field.
            angle = Vector3.Angle(cameraToObject, transform.forward);

            if (angle < 5.0f)
            {
                print("Close");
            }
        }

        private void DrawHelperAtCenter(Vector3 direction, Color color, float scale)
        {
            Gizmos.color = color;
            Vector3 finalPosition = transform.position + direction * scale;
            Gizmos.DrawLine(transform.position, finalPosition);
        }
    }
}
