// Stand-in for Unity's UnityEngine.UI.ScrollRect (uGUI): a scrollable area: content moved inside a viewport by normalized position.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped
        }

        public enum ScrollbarVisibility
        {
            Permanent,
            AutoHide,
            AutoHideAndExpandViewport
        }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

        public RectTransform content
        {
            get => m_Content;
            set => m_Content = value;
        }

        public RectTransform viewport
        {
            get => m_Viewport;
            set => m_Viewport = value;
        }

        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public float elasticity { get; set; } = 0.1f;
        public bool inertia { get; set; } = true;
        public float decelerationRate { get; set; } = 0.135f;
        public float scrollSensitivity { get; set; } = 1f;
        public Scrollbar horizontalScrollbar { get; set; }
        public Scrollbar verticalScrollbar { get; set; }
        public Vector2 velocity { get; set; }

        public ScrollRectEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        /// <summary>
        /// Only a stored value here: content is never moved, and the value is never read back from
        /// content bounds as Unity does; onValueChanged fires at once rather than from Unity's
        /// LateUpdate.
        /// </summary>
        public Vector2 normalizedPosition
        {
            get => m_NormalizedPosition;
            set
            {
                Vector2 clamped = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
                if (clamped == m_NormalizedPosition)
                    return;
                m_NormalizedPosition = clamped;
                horizontalScrollbar?.SetValueWithoutNotify(clamped.x);
                verticalScrollbar?.SetValueWithoutNotify(clamped.y);
                m_OnValueChanged.Invoke(clamped);
            }
        }

        public float horizontalNormalizedPosition
        {
            get => m_NormalizedPosition.x;
            set => normalizedPosition = new Vector2(value, m_NormalizedPosition.y);
        }

        public float verticalNormalizedPosition
        {
            get => m_NormalizedPosition.y;
            set => normalizedPosition = new Vector2(m_NormalizedPosition.x, value);
        }

        public void StopMovement() => velocity = Vector2.zero;
    }
}
