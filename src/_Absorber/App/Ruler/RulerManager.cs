/*
 * Spawns rulers around the active map's box collider and keeps them on its four edges. Start falls
 * back to ActiveMap.Current when no map is assigned, creates numberOfRulers children turned 90
 * degrees apart, labels the first four North, East, South and West, and places them. Update
 * repositions them every frame from the collider's size. The fixed indices 0 to 3 require at least
 * four rulers.
 */
using System.Collections.Generic;
using _Absorber.Core.Maps.Absorber;
using _Absorber.Infrastructure.Maps.ActiveMap;
using UnityEngine;


namespace _Absorber.App.Ruler
{
    public class RulerManager : MonoBehaviour
    {
        [SerializeField]
        private int numberOfRulers = 4;
        [SerializeField]
        private GameObject rulerPrefab;
        [SerializeField]
        private GameObject compassPrefab;
        [SerializeField]
        private AbsorberMap _map;
        [SerializeField]
        private float rulerForwardOffset = .01f;
        [SerializeField]
        private float rulerUpwardOffset = .02f;
        [SerializeField]
        private float rulerLeftOffset = -.01f;

        [SerializeField]
        private float compassForwardOffset = .07f;
        [SerializeField]
        private float compassLeftOffset = .07f;
        [SerializeField]
        private float compassUpwardOffset = .023f;

        private BoxCollider mapCollider;

        private List<Ruler> rulers = new List<Ruler>();
        private List<GameObject> compasses = new List<GameObject>();

        private void Start()
        {
            if (_map == null)
            {
                _map = ActiveMap.Current;
            }

            // Only the first BoxCollider under the map is used for the edges.
            mapCollider = _map.GetComponentInChildren<BoxCollider>();

            for (int i = 0; i < numberOfRulers; i++)
            {
                GameObject rulerGO = Instantiate(rulerPrefab);
                rulerGO.transform.parent = transform;
                // Ruler i is turned 180 + 90i degrees about y: 180, 270, 360 and 450 for the four
                // sides.
                rulerGO.transform.localRotation = Quaternion.Euler(new Vector3(0, 180f + 90f * i, 0));
                rulers.Add(rulerGO.GetComponent<Ruler>());
            }

            rulers[0].SetHeaderText("North");
            rulers[1].SetHeaderText("East");
            rulers[2].SetHeaderText("South");
            rulers[3].SetHeaderText("West");
            UpdateRulerPositions();
        }

        /// <summary>
        /// The positions are recomputed each frame from the collider's size.
        /// </summary>
        void Update()
        {
            //Keep updating positions since map might be moving around
            for (int i = 0; i < rulers.Count; i++)
            {
                UpdateRulerPositions();
            }

            for (int i = 0; i < compasses.Count; i++)
            {
                UpdateCompassPositions();
            }
        }

        private void UpdateRulerPositions()
        {
            // Half of the collider's x and z size, i.e. the distance from the center to each edge
            // in the collider's own units.
            var min = new Vector2(mapCollider.size.x / 2, mapCollider.size.z / 2);

            // With half sizes 1 and 0.5, ruler 0 lands at (-0.99, 0.02, 0.51), because subtracting
            // the negative left offset moves it inward by 0.01.
            rulers[0].transform.localPosition = new Vector3(-min.x - rulerLeftOffset, rulerUpwardOffset, min.y + rulerForwardOffset);
            rulers[1].transform.localPosition = new Vector3(min.x + rulerForwardOffset, rulerUpwardOffset, min.y + rulerLeftOffset);
            rulers[2].transform.localPosition = new Vector3(min.x + rulerLeftOffset, rulerUpwardOffset, -min.y - rulerForwardOffset);
            rulers[3].transform.localPosition = new Vector3(-min.x - rulerForwardOffset, rulerUpwardOffset, -min.y - rulerLeftOffset);
        }

        /// <summary>
        /// Same edge layout as the rulers, using the compass offsets and indices 0 to 3.
        /// </summary>
        private void UpdateCompassPositions()
        {
            var min = new Vector2(mapCollider.size.x / 2, mapCollider.size.z / 2);

            compasses[0].transform.localPosition = new Vector3(-min.x - compassLeftOffset, compassUpwardOffset, min.y + compassForwardOffset);
            compasses[1].transform.localPosition = new Vector3(min.x + compassForwardOffset, compassUpwardOffset, min.y + compassLeftOffset);
            compasses[2].transform.localPosition = new Vector3(min.x + compassLeftOffset, compassUpwardOffset, -min.y - compassForwardOffset);
            compasses[3].transform.localPosition = new Vector3(-min.x - compassForwardOffset, compassUpwardOffset, -min.y - compassLeftOffset);
        }
    }
}
