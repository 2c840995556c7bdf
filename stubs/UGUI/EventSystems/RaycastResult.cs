// Stand-in for Unity's UnityEngine.EventSystems.RaycastResult (uGUI): one hit of an event-system raycast.
namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        private GameObject m_GameObject;

        public GameObject gameObject
        {
            get => m_GameObject;
            set => m_GameObject = value;
        }

        public BaseRaycaster module;
        public float distance;
        public float index;
        public int depth;
        public int sortingGroupID;
        public int sortingGroupOrder;
        public int sortingLayer;
        public int sortingOrder;
        public Vector3 worldPosition;
        public Vector3 worldNormal;
        public Vector2 screenPosition;
        public int displayIndex;

        public bool isValid => module != null && module.IsActive();

        public void Clear()
        {
            gameObject = null;
            module = null;
            distance = 0f;
            index = 0f;
            depth = 0;
            sortingLayer = 0;
            sortingOrder = 0;
            worldNormal = Vector3.up;
            worldPosition = Vector3.zero;
            screenPosition = Vector3.zero;
        }

        /// <summary>
        /// This stub prints only name, module and distance; Unity's version also lists index,
        /// depth, normals, positions and sorting values.
        /// </summary>
        public override string ToString() => gameObject == null ? string.Empty : $"Name: {gameObject}\nmodule: {module}\ndistance: {distance}";
    }
}
