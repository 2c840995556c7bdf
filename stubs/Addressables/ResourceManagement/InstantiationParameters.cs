// Stand-in for Unity Addressables' UnityEngine.ResourceManagement.ResourceProviders.InstantiationParameters (asset loading package): where an instance is placed.
namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public struct InstantiationParameters
    {
        public InstantiationParameters(Transform parent, bool instantiateInWorldSpace)
        {
            Position = Vector3.zero;
            Rotation = Quaternion.identity;
            Parent = parent;
            InstantiateInWorldPosition = instantiateInWorldSpace;
            SetPositionRotation = false;
        }

        public InstantiationParameters(Vector3 position, Quaternion rotation, Transform parent)
        {
            Position = position;
            Rotation = rotation;
            Parent = parent;
            InstantiateInWorldPosition = false;
            SetPositionRotation = true;
        }

        public Vector3 Position { get; }
        public Quaternion Rotation { get; }
        public Transform Parent { get; }
        public bool InstantiateInWorldPosition { get; }
        public bool SetPositionRotation { get; }

        /// <summary>
        /// Accepts only a GameObject, unlike Addressables, whose Instantiate is generic over any
        /// Object type.
        /// </summary>
        public GameObject Instantiate(GameObject prefab)
        {
            if (SetPositionRotation) return Object.Instantiate(prefab, Position, Rotation, Parent);
            return Parent != null ? Object.Instantiate(prefab, Parent, InstantiateInWorldPosition) : Object.Instantiate(prefab);
        }
    }
}
