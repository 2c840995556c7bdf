/*
 * Builds a frame around the active map's box collider and keeps it fitted. Start instantiates, per
 * side, two corner pieces, one side piece and one tool box wired to the map detail slider, then
 * one hem. Every Update halves the collider size, rescales the hem and repositions corners, sides
 * and tool boxes, so the frame follows changes in map size. Pieces are placed by fixed indexes,
 * four sides and eight corners, so numberOfSides below four makes Update throw; side i pairs with
 * tool box i because both are added in the same pass.
 */
using System.Collections.Generic;
using _Absorber.App.BasePlate;
using _Absorber.Infrastructure.Maps.ActiveMap;
using UnityEngine;

namespace _Absorber.App.Components.UI.BaseBoard
{
    public class BaseBoardDressManager : MonoBehaviour
    {
        [SerializeField] private int numberOfSides = 4;

        [SerializeField] private float _baseCenterAlignement = 0.1f;

        [SerializeField] private float dressDepth = 1;

        [SerializeField, Range(0f, 10f)] private float dressWidth = 1;

        [SerializeField] private GameObject cornerPrefab, sidePrefab, hemPrefab, toolsPrefab;
        private          List<Transform>    _corners = new List<Transform>();

        private Transform _hem;
        private BoxCollider _mapBoxCollider;

        private List<Transform> _sides = new List<Transform>();
        private List<Transform> _tools = new List<Transform>();

        private void Start()
        {
            // ActiveMap.Current must exist and carry a BoxCollider when Start runs; Update reads
            // this collider every frame.
            _mapBoxCollider = ActiveMap.Current.GetComponent<BoxCollider>();
            for (var i = 0; i < numberOfSides; i++)
            {
                var corner = Instantiate(cornerPrefab, transform);
                _corners.Add(corner.transform);
                // Each corner slot gets a twin whose first child is turned to 90 degrees about Y
                // and flipped on X. It is stored right after the plain corner, so even indexes
                // hold plain corners and odd indexes their twins.
                var cornerRotated = Instantiate(cornerPrefab, transform);
                var rotatedChild  = cornerRotated.transform.GetChild(0);
                rotatedChild.localRotation = Quaternion.Euler(rotatedChild.localRotation.eulerAngles.x, 90, 0);
                rotatedChild.localScale    = new Vector3(rotatedChild.localScale.x * -1, rotatedChild.localScale.y, rotatedChild.localScale.z);
                _corners.Add(cornerRotated.transform);

                var side = Instantiate(sidePrefab, transform);
                _sides.Add(side.transform);
                var toolBox = Instantiate(toolsPrefab, transform);
                SetMenuButtons(toolBox.GetComponentInChildren<BasePlateMenu>());
                _tools.Add(toolBox.transform);
            }

            _hem = Instantiate(hemPrefab, transform).transform;
            // Sits below the base by a share of the depth; with the defaults, 0.1 - 1 * 0.35 =
            // -0.25.
            _hem.localPosition = new Vector3(0, _baseCenterAlignement - (dressDepth * 0.35f), 0);
        }

        private void Update()
        {
            // Half extents: a collider of size (10, 2, 6) gives (5, 1, 3).
            var mapSize = _mapBoxCollider.size / 2;
            // Covers the full map plus three quarters of the dress width on each axis; for the
            // example above with width 1, 10.75 by 6.75.
            _hem.localScale = new Vector3(mapSize.x * 2 + (dressWidth * .75f), 1, mapSize.z * 2 + (dressWidth * .75f));
            PlaceCorners(mapSize);
            PlaceSides(mapSize);
            PlaceMenusAndToolBoxes();
        }

        private void PlaceMenusAndToolBoxes()
        {
            for (var i = 0; i < _sides.Count; i++)
            {
                var side = _sides[i].GetComponent<BaseDressSidePositionManager>();
                // Copies the world pose of the anchor on the matching side, so it has to run after
                // PlaceSides has moved the sides.
                _tools[i].position = side.ToolBoxPosition.position;
                _tools[i].rotation = side.ToolBoxPosition.rotation;
                var basePlateMenu = _tools[i].GetComponentInChildren<BasePlateMenu>();
                // Pushed every frame, so the slider keeps showing the map's current detail even
                // when it is changed elsewhere.
                basePlateMenu.DetailSlider.SliderValue = ActiveMap.Current.GetMapDetail();
            }
        }
    
        private void PlaceSides(Vector3 mapSize)
        {
            _sides[0].localPosition = new Vector3(0,
                                                  _baseCenterAlignement,
                                                  -mapSize.z);
            _sides[1].localPosition = new Vector3(-mapSize.x,
                                                  _baseCenterAlignement,
                                                  0);
            _sides[2].localPosition = new Vector3(0,
                                                  _baseCenterAlignement,
                                                  mapSize.z);
            _sides[3].localPosition = new Vector3(mapSize.x,
                                                  _baseCenterAlignement,
                                                  0);

            for (var i = 0; i < _sides.Count; i++)
            {
                // 360 + 90 * i gives 360, 450, 540 and 630, the same as 0, 90, 180 and 270, so
                // side 0 at -z is not turned and each following edge is turned a further 90
                // degrees.
                _sides[i].localRotation = Quaternion.Euler(0, 360 + 90 * i, 0);
            }

            // Length is the half extent of the edge the side runs along, divided by five: for half
            // extents (5, 1, 3) the x edges get 1 and the z edges 0.6.
            _sides[0].localScale = new Vector3(mapSize.x / 5f, dressDepth, dressWidth);
            _sides[1].localScale = new Vector3(mapSize.z / 5f, dressDepth, dressWidth);
            _sides[2].localScale = new Vector3(mapSize.x / 5f, dressDepth, dressWidth);
            _sides[3].localScale = new Vector3(mapSize.z / 5f, dressDepth, dressWidth);
        }

        private void PlaceCorners(Vector3 mapSize)
        {
            // Each plain corner and its twin share a position, walking (-x,-z), (+x,-z), (+x,+z),
            // (-x,+z).
            _corners[0].localPosition = new Vector3(-mapSize.x,
                                                    _baseCenterAlignement,
                                                    -mapSize.z);
            _corners[1].localPosition = new Vector3(-mapSize.x,
                                                    _baseCenterAlignement,
                                                    -mapSize.z);
            _corners[2].localPosition = new Vector3(mapSize.x,
                                                    _baseCenterAlignement,
                                                    -mapSize.z);
            _corners[3].localPosition = new Vector3(mapSize.x,
                                                    _baseCenterAlignement,
                                                    -mapSize.z);
            _corners[4].localPosition = new Vector3(mapSize.x,
                                                    _baseCenterAlignement,
                                                    mapSize.z);
            _corners[5].localPosition = new Vector3(mapSize.x,
                                                    _baseCenterAlignement,
                                                    mapSize.z);
            _corners[6].localPosition = new Vector3(-mapSize.x,
                                                    _baseCenterAlignement,
                                                    mapSize.z);
            _corners[7].localPosition = new Vector3(-mapSize.x,
                                                    _baseCenterAlignement,
                                                    mapSize.z);

            for (var i = 0; i < _corners.Count / 2; i++)
            {
                // Pair i is turned by -90 * i degrees, so 0, -90, -180 and -270 follow the four
                // positions in order.
                _corners[2 * i].localRotation     = Quaternion.Euler(0, -90 * i, 0);
                _corners[2 * i + 1].localRotation = Quaternion.Euler(0, -90 * i, 0);
                _corners[2 * i].localScale        = new Vector3(dressWidth, dressDepth, dressWidth);
                _corners[2 * i + 1].localScale    = new Vector3(dressWidth, dressDepth, dressWidth);
            }
        }

        private void SetMenuButtons(BasePlateMenu basePlateMenu)
        {
            // The event value is ignored; the detail level is read back from the slider itself.
            basePlateMenu.DetailSlider.OnValueUpdated.AddListener(a =>
            {
                ActiveMap.Current.SetMapDetailLevel(basePlateMenu.DetailSlider.SliderValue);
            });

            basePlateMenu.ToolsButton.OnClick.AddListener(() => { _ = basePlateMenu.ToolsButton.IsToggled; });
        }
    }
}
