/*
 * Stores the child's scale multiplied by the parent's scale, component by component. Each frame it
 * divides that product by the parent's current scale, so the child's combined scale stays fixed
 * while the pair passes GameObjectUtil.IsValidParentChild.
 */
using UnityEngine;

namespace UtilityBox
{
    /// <summary>
    /// This script helps to counter act parented scaling of selected child object.
    /// </summary>
    public class ScaleParentButNotChild : MonoBehaviour
    {
        [SerializeField] private GameObject _parentObject;

        [SerializeField] private GameObject _childObject;

        private Vector3 _initialChildScale;



        void Start()
        {
            Initialize();
        }

        public void Initialize()
        {
            // Example: a child of scale 1 under a parent of scale 2 stores 2; if the parent grows
            // to 4, Update sets the child to 0.5. Call this again after changing either object.
            _initialChildScale = _childObject.transform.localScale.MultiplyComponents(_parentObject.transform.localScale);
        }

        void Update()
        {
            if (GameObjectUtil.IsValidParentChild(_parentObject, _childObject))
            {
                _childObject.transform.localScale = _initialChildScale.DivideComponents(_parentObject.transform.localScale);
            }
        }

        void Reset()
        {
            if (_parentObject == null)
            {
                _parentObject = gameObject;
            }
            if (_childObject == null)
            {
                _childObject = _parentObject.transform.GetChild(0).gameObject;
            }
        }
    }
}
