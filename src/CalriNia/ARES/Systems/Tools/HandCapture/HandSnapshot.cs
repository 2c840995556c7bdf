/*
 * A single captured hand pose in the scene. It holds the mesh, its own copy of the hand material,
 * a six-character random id and the handedness, and converts to and from HandCaptureData.
 * Manipulation events are passed to the synchronisation mediator, which broadcasts the pose while
 * it is dragged. Setting a mesh resizes the sphere collider and fits the selection highlight to
 * it.
 */
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.Tools.HandCapture
{
    public class HandSnapshot : MonoBehaviour
    {
        public string HandId { get; set; }

        public Handedness Handedness { get; private set; }

        [SerializeField] private MeshFilter _meshFilter;
        [SerializeField] private MeshRenderer _meshRenderer;
        [SerializeField] private SphereCollider _collider;
        [SerializeField] private Material _handMaterial;
        /// <summary>
        /// A copy made per instance in CreateMaterial, so changing the color affects only this
        /// snapshot and never the _handMaterial asset.
        /// </summary>
        private Material _material;

        [SerializeField] private GameObject _selectedObject;
        [Inject] private HandCaptureSynchronisationMediator _handCaptureSynchronisationMediator = default;

        private bool _lockUi;

        public Material HandMaterial
        {
            get => _material;
            // Assigning the material also puts it on the renderer.
            private set
            {
                _material = value;
                _meshRenderer.sharedMaterial = _material;
            }
        }

        public void ResetToOriginalMaterial()
        {
            // Puts the instance copy back after some other material was shown on the renderer.
            _meshRenderer.sharedMaterial = HandMaterial;
        }

        private Color _color;

        /// <summary>
        /// Writes to whatever material the renderer has at the moment, which is the instance copy
        /// after CreateMaterial.
        /// </summary>
        public Color HandColor { get { return _color; } set { _color = value; _meshRenderer.sharedMaterial.color = _color; } }

        private void Awake()
        {
            // Awake creates the instance material before anything sets HandColor or calls
            // ResetToOriginalMaterial.
            CreateMaterial();
            _selectedObject.SetActive(false);
        }

        // Start is called before the first frame update
        void Start()
        {
        }

        /// <summary>
        /// MRTK2 recommended event to be used for onManipulationStart 
        /// </summary>
        /// <param name="eventData"></param>
        private void ObjectManipulator_ManipulationStarted(ManipulationEventData eventData)
        {
            // Passes this object and its id, so others can find the same snapshot by HandId.
            _handCaptureSynchronisationMediator.StartManipulation(gameObject, HandId);
        }

        /// <summary>
        /// MRTK2 recommended event to be used for onManipulationEnded
        /// </summary>
        /// <param name="eventData"></param>
        private void ObjectManipulator_ManipulationEnded(ManipulationEventData eventData)
        {
            _handCaptureSynchronisationMediator.EndManipulation();
        }

        /// <summary>
        /// Sets handedness of object with provided one
        /// </summary>
        /// <param name="handedness"></param>
        public void SetHandedness(Handedness handedness)
        {
            this.Handedness = handedness;
        }

        /// <summary>
        /// Reassigns hand pose object name according to params
        /// </summary>
        /// <param name="counter"></param>
        public void GenerateName(int counter)
        {
            // Left handedness with counter 3 gives the name "Left 3".
            gameObject.name = this.Handedness.ToString() + " " + counter.ToString();
        }

        public void GenerateId()
        {
            // Six random characters; nothing here checks them against existing snapshots.
            HandId = UtilityBox.StringUtil.RandomString(6);
        }

        public void CreateMaterial(Color? color = null)
        {
            Material newHandMaterial = new Material(_handMaterial);

            if (color.HasValue)
            {
                newHandMaterial.color = color.Value;
                // The new copy already has the color from the line above; HandColor stores it and
                // tints the material the renderer holds right now.
                HandColor = color.Value;
            }

            HandMaterial = newHandMaterial;
        }

        private void UpdateCollider()
        {
            // The as-cast gives null when the resized collider is not a SphereCollider, which is
            // logged.
            var col = UtilityBox.MeshUtil.ResizeColliderToFitMesh(gameObject) as SphereCollider;
            if (!col)
            {
                Debug.LogError("Sphere collider of hand capture with id " + HandId + " is null");
                return;
            }
            var radius = col.radius;
            var center = col.center;
            _selectedObject.transform.localPosition = new Vector3(center.x, center.y, center.z);
            // The highlight matches the collider's diameter: a radius of 0.05 gives a scale of 0.1
            // on each axis.
            _selectedObject.transform.localScale = new Vector3(radius * 2, radius * 2, radius * 2);
        }

        public void EnableSelectionVisuals(bool isEnable)
        {
            _selectedObject.SetActive(isEnable);
        }

        /// <summary>
        /// Sets mesh filter mesh to passed mesh and resizes collider
        /// </summary>
        /// <param name="handMesh"></param>
        public void SetMesh(Mesh handMesh)
        {
            _meshFilter.sharedMesh = handMesh;
            // The collider and highlight follow every mesh change.
            UpdateCollider();
        }

        /// <summary>
        /// Sets transform to mentioned HandCaptureData transform
        /// </summary>
        /// <param name="handCaptureData"></param>
        public void SetTransform(HandCaptureData handCaptureData)
        {
            handCaptureData.TransformInfo.SetTransformOnly(transform);
        }

        /// <summary>
        /// Makes HandCaptureData object from HandPoseObject object, using color specified
        /// </summary>
        /// <returns></returns>
        public HandCaptureData ToHandCaptureData()
        {
            // In Unity, reading MeshFilter.mesh gives this object its own mesh instance if it
            // still shares one.
            return new HandCaptureData(transform, HandColor, new UtilityBox.MeshData(_meshFilter.mesh), HandId, Handedness);
        }
    }
}
