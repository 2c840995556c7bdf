/*
 * Holds settings for marking this object in the Scene view: a cube or sphere shape with size, fill
 * and color, a text label with its own color, an optional arrow with a size, and an enableScript
 * switch.
 */
using UnityEngine;

namespace UtilityBox
{
    public class ShowPosInEditor : MonoBehaviour
    {
        [SerializeField] private bool enableScript = true;

        [Header ("Shape")]
        [SerializeField] private Shape _shape = Shape.Cube;
        [SerializeField] private float _shapeSize = 0.3f;
        [SerializeField] private bool _solidShape;
        [SerializeField] private Color _shapeColor = Color.green;

        [Header ("Label")]
        [SerializeField] private string _label; // If label value were null or empty it will be set to gameObject name in Reset()
        [SerializeField] private Color _labelColor = Color.green;

        /// <summary>
        /// Built in code rather than serialized, so each instance starts with a fresh default
        /// GUIStyle.
        /// </summary>
        private GUIStyle _labelStyle = new GUIStyle(); // No Serialization need.

        [Header ("Arrow")]
        [SerializeField] private bool _showArrow;
        [SerializeField] private float _arrowSize = 0.25f;

        public enum Shape{Cube, Sphere}

        void Reset()
        {
            // Falls back to the GameObject's name when IsValidString rejects the current label.
            if(!_label.IsValidString()){
                _label = gameObject.name;
            }
        }

        void OnDrawGizmos()
        {
        }

        private bool IsLabelValid()
        {
            return !string.IsNullOrEmpty(_label);
        }

        private void DrawArrow()
        {
        }

        private void DrawArrowHandleCap(Transform targetObject, Quaternion lookRotation)
        {
        }
    }

}
