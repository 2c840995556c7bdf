/*
 * Marks a root object with an identifier and owns an optional indicator child spawned from a
 * prefab. Start waits one frame before instantiating the indicator under this transform. Indicator
 * is therefore null during the first frame and whenever no prefab is assigned.
 * ResetIndicatorPosition needs that instance to exist.
 */
using System.Collections;
using UnityEngine;

namespace CalriNia.Services.AppWorldService
{
    public class AppWorld : MonoBehaviour
    {
        public const string APP_WORLD_ID = "CalnoDex World";
        public const string APP_UI_ID = "CalnoDex UI";

        [SerializeField] protected string _identifier = APP_WORLD_ID;

        [SerializeField] private GameObject _indicatorPrefab;
        private GameObject _indicatorInstance;

        public string Identifier
        {
            get => _identifier;
            set => _identifier = value;
        }

        public GameObject Indicator
        {
            get
            {
                return _indicatorInstance;
            }
        }

        public void ResetIndicatorPosition()
        {
            // Puts the indicator back at this object's local origin with no local rotation.
            _indicatorInstance.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            _indicatorInstance.transform.localRotation = Quaternion.identity;
        }

        private IEnumerator Start()
        {
            yield return null;

            // Without a prefab no indicator is created.
            if (_indicatorPrefab)
            {
                _indicatorInstance = Instantiate(_indicatorPrefab, transform);
            }
        }
    }
}
