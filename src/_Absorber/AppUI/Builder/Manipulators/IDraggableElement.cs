using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Manipulators
{
    public interface IDraggableElement
    {
        /// <summary>
        /// A visual element, where pointer down can trigger StartDrag event on it's parent.
        /// Recommended to reference the whole header bar visual element.
        /// </summary>
        public VisualElement DragHitbox { get; }
    }
}
