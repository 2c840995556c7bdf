using System.Collections.Generic;
using UnityEngine;

namespace UtilityBox
{
    /// <summary>
    /// Sets each gameObject in _objects list to equal position with a multiplier.
    /// </summary>
    [ExecuteInEditMode]
    public class SetEqualPosition : MonoBehaviour
    {
        [Header("[Editor Only Script]")]
        [SerializeField] private List<GameObject> _objects;

        [SerializeField] private bool _xAxis;

        [SerializeField] private bool _yAxis;

        [SerializeField] private Vector3 _multiplier = Vector3.one;


        /// <summary>
        /// Re-read from the first object on every pass, so moving that object moves the whole row.
        /// </summary>
        private Vector3 _startPos;

        /// <summary>
        /// Editor only method.
        /// </summary>
        private void Process()
        {
            if (_objects == null || _objects.Count == 0) return;

            // The first object stays in place and sets the origin; object i is moved to the origin
            // plus i times the multiplier on each enabled axis. Example: a multiplier x of 2 puts
            // the third object 4 units along X. Z is never offset.
            for (int i = 0; i < _objects.Count; i++)
            {
                GameObject go = _objects[i];
                if (i == 0)
                {
                    _startPos = go.transform.position;
                }
                if (i > 0)
                {
                    Vector3 newPos = _startPos;
                    if (_xAxis)
                    {
                        newPos += new Vector3(_multiplier.x * i, 0,0);
                    }
                    if (_yAxis)
                    {
                        newPos += new Vector3(0, _multiplier.y * i, 0);
                    }
                    go.transform.position = newPos; 
                }
            }
        }
    }
}
