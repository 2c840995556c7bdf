// Stand-in for Unity's UnityEngine.EventSystems.EventSystem (uGUI): the selected object, the raycasters, and pointer-over queries.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

        private GameObject m_CurrentSelected;
        private bool m_SelectionGuard;

        public static EventSystem current
        {
            get => s_EventSystems.Count > 0 ? s_EventSystems[0] : null;
            set
            {
                int index = s_EventSystems.IndexOf(value);
                if (index > 0)
                {
                    s_EventSystems.RemoveAt(index);
                    s_EventSystems.Insert(0, value);
                }
            }
        }

        public bool sendNavigationEvents { get; set; } = true;

        public int pixelDragThreshold { get; set; } = 10;

        public BaseInputModule currentInputModule { get; private set; }

        public GameObject firstSelectedGameObject { get; set; }

        public GameObject currentSelectedGameObject => m_CurrentSelected;

        public bool alreadySelecting => m_SelectionGuard;

        public bool isFocused { get; internal set; } = true;

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            try
            {
                if (selected == m_CurrentSelected)
                    return;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally
            {
                m_SelectionGuard = false;
            }
        }

        private static int RaycastComparer(RaycastResult lhs, RaycastResult rhs)
        {
            if (lhs.module != rhs.module)
            {
                if (lhs.module != null && rhs.module != null && lhs.module.sortOrderPriority != rhs.module.sortOrderPriority)
                    return rhs.module.sortOrderPriority.CompareTo(lhs.module.sortOrderPriority);
                if (lhs.module != null && rhs.module != null && lhs.module.renderOrderPriority != rhs.module.renderOrderPriority)
                    return rhs.module.renderOrderPriority.CompareTo(lhs.module.renderOrderPriority);
            }
            if (lhs.sortingLayer != rhs.sortingLayer)
                return rhs.sortingLayer.CompareTo(lhs.sortingLayer);
            if (lhs.sortingOrder != rhs.sortingOrder)
                return rhs.sortingOrder.CompareTo(lhs.sortingOrder);
            if (lhs.depth != rhs.depth && lhs.module != null && rhs.module != null && lhs.module.rootRaycaster == rhs.module.rootRaycaster)
                return rhs.depth.CompareTo(lhs.depth);
            if (lhs.distance != rhs.distance)
                return lhs.distance.CompareTo(rhs.distance);
            return lhs.index.CompareTo(rhs.index);
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (BaseRaycaster module in BaseRaycaster.s_Raycasters.ToArray())
            {
                if (module == null || !module.IsActive())
                    continue;
                module.Raycast(eventData, raycastResults);
            }
            raycastResults.Sort(RaycastComparer);
        }

        public bool IsPointerOverGameObject() => IsPointerOverGameObject(-1);

        /// <summary>Whether a raycaster finds an object under the mouse (the Input System's current mouse, as the UI input module reads it).</summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            // Unlike uGUI, which only asks the current input module, this also raycasts at the
            // Input System mouse position whenever the module says no or is missing, whatever the
            // pointer id.
            if (currentInputModule != null && currentInputModule.IsPointerOverGameObject(pointerId))
                return true;
            UnityEngine.InputSystem.Mouse mouse = UnityEngine.InputSystem.Mouse.current;
            if (mouse == null)
                return false;
            var data = new PointerEventData(this) { pointerId = pointerId, position = mouse.position.ReadValue() };
            var results = new List<RaycastResult>();
            RaycastAll(data, results);
            return results.Count > 0;
        }

        public void UpdateModules()
        {
            // Takes the first input module component even if it is disabled. uGUI tracks the
            // active modules and switches between them in Update.
            currentInputModule = GetComponent<BaseInputModule>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            s_EventSystems.Add(this);
            UpdateModules();
        }

        protected override void OnDisable()
        {
            s_EventSystems.Remove(this);
            base.OnDisable();
        }

        protected virtual void Update()
        {
            // Unlike uGUI, this sends updateSelected to the selection itself and calls Process
            // without ticking modules or checking focus. In uGUI the input module sends that
            // event.
            if (current != this)
                return;
            if (m_CurrentSelected != null)
                ExecuteEvents.Execute(m_CurrentSelected, new BaseEventData(this), ExecuteEvents.updateSelectedHandler);
            currentInputModule?.Process();
        }

        public override string ToString() => "<b>Selected:</b>" + currentSelectedGameObject;
    }
}
