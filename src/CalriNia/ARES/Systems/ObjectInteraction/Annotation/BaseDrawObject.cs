/*
 * Base for annotation shapes drawn with the cursor. Initialize names the object, gives it a new
 * GUID id, resets its transform, applies color and thickness, and lets the subclass place the
 * first point. Update then calls ContinuousRender each frame while drawing, until EndDrawing stops
 * it and adds a collider. InitializeOnData is the restore path: subclasses copy saved values and
 * then call the base, which goes straight to EndDrawing. The event raisers pass manipulation and
 * delete input on to listeners.
 */
using System;
using System.Linq;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using Shapes;
using UnityEngine;


namespace CalriNia.ARES.Systems.ObjectInteraction.Annotation
{
    public abstract class BaseDrawObject : ImmediateModeShapeDrawer, IComparable<BaseDrawObject>
    {
        #region Protected Variables

        [SerializeField] protected GameObject _drawObject;
        [SerializeField] protected ObjectManipulator _objectManipulator;
        [SerializeField] protected NearInteractionGrabbable _nearInteractionGrabbable;
        protected Microsoft.MixedReality.Toolkit.UI.BoundsControl.BoundsControl _boundsControl;

        protected Transform _cursorTransform;
        protected bool _isDrawing;
        protected Color _annotationColor;
        protected float _annotationThickness;
        protected Transform _appWorldTransform => CalriNia.VeldeLin.Core.Application.CalnoDex.AppWorldService.AppWorldTransform;

        #endregion

        /// <summary>
        /// Each subclass supplies this mode, and ResetTransform reads it to decide whether to
        /// rescale.
        /// </summary>
        protected abstract AnnotationMode _currentAnnotationMode { get; }
        protected abstract string DrawobjectName { get; }

        #region Events

        public event Action<BaseDrawObject> ManipulationStarted;
        public event Action<BaseDrawObject> ManipulationEnded;
        public event EventHandler OnDeleteButtonClicked;

        #endregion

        #region Public Variables

        public AnnotationMode CurrentAnnotationMode => _currentAnnotationMode;
        public string Id { get; protected set; }

        /// <summary>
        /// Setting either property applies the new value at once through the subclass hook.
        /// </summary>
        public Color AnnotationColor
        {
            get => _annotationColor;

            set
            {
                _annotationColor = value;
                SetAnnotationColor();
            }
        }

        public float AnnotationThickness
        {
            get => _annotationThickness;

            set
            {
                _annotationThickness = value;
                SetAnnotationThickness();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The hooks run after the fields are stored, and SetFirstPoint runs after ResetTransform,
        /// so the subclass starts from a zeroed transform. _boundsControl is found only here or in
        /// InitializeOnData, so EnableSelection needs one of them first.
        /// </summary>
        public void Initialize(Transform cursorTransform, int drawCounter, Color annotationColor, float annotationThickness)
        {
            name = DrawobjectName + " " + drawCounter.ToString();
            GenerateId();
            ResetTransform();

            _cursorTransform = cursorTransform;
            _annotationColor = annotationColor;
            _annotationThickness = annotationThickness;
            SetAnnotationColor();
            SetAnnotationThickness();

            SetFirstPoint(cursorTransform.position);
            _boundsControl = GetComponentInChildren<Microsoft.MixedReality.Toolkit.UI.BoundsControl.BoundsControl>();
        }

        public virtual void RecalculateBound()
        {
            // implemented by the child objects
        }

        /// <summary>
        /// Position and rotation are set in world space. With localScale 1 under a parent of world
        /// scale 2, lossyScale is 2, so localScale becomes 0.5 and the object draws at world scale
        /// 1. Stamps and text boxes keep their scale.
        /// </summary>
        private void ResetTransform()
        {
            var objectTransform = transform;
            objectTransform.position = Vector3.zero;
            objectTransform.rotation = Quaternion.identity;

            // apply some scaling to not get too big or small annotation objects
            if (_currentAnnotationMode != AnnotationMode.StampsNotation && _currentAnnotationMode != AnnotationMode.TextBoxNotation)
            {
                float scaleX = 1f / objectTransform.lossyScale.x;
                float scaleY = 1f / objectTransform.lossyScale.y;
                float scaleZ = 1f / objectTransform.lossyScale.z;
                objectTransform.localScale = new Vector3(scaleX, scaleY, scaleZ);
            }
        }

        /// <summary>
        /// When selected, every transform under the draw object's first child is tagged "BoundBox",
        /// so the draw object needs at least one child. Deselecting leaves the tags as they are.
        /// </summary>
        public void EnableSelection(bool isSelected)
        {
            _boundsControl.enabled = isSelected;
            _boundsControl.Target = _drawObject;
            _boundsControl.Active = isSelected;

            if (isSelected)
            {
                var children = _drawObject.transform.GetChild(0).gameObject.transform.EnumerateHierarchy().ToList();

                foreach (var child in children)
                {
                    child.tag = "BoundBox";
                }
            }
        }

        /// <summary>
        /// Neither creates an id nor resets the transform; the overriding subclass sets those from
        /// data before calling this.
        /// </summary>
        public virtual void InitializeOnData(object annotationDataItem, int drawCounter)
        {
            name = DrawobjectName + " " + drawCounter.ToString();
            _boundsControl = GetComponentInChildren<Microsoft.MixedReality.Toolkit.UI.BoundsControl.BoundsControl>();

            EndDrawing();
        }

        private void GenerateId()
        {
            Id = Guid.NewGuid().ToString();
        }

        protected virtual void SetFirstPoint(Vector3 firstPoint)
        {
            // to be implemented by child classes
        }

        protected virtual void SetAnnotationColor()
        {
            // to be implemented by child classes
        }

        protected virtual void SetAnnotationThickness()
        {
            // to be implemented by child classes
        }

        public virtual void EndDrawing()
        {
            _isDrawing = false;
            SetBoundingBox();
        }

        private void SetBoundingBox()
        {
            SetCollider();
        }

        /// <summary>
        /// Adds a new BoxCollider to the draw object; overrides call this first and then size it.
        /// </summary>
        protected virtual void SetCollider()
        {
            _drawObject.AddComponent<BoxCollider>();
        }

        private void Update()
        {
            // Nothing renders until a subclass sets _isDrawing, and a missing cursor stops the
            // per-frame updates.
            if (_isDrawing && _cursorTransform != null)
            {
                ContinuousRender();
            }
        }

        protected virtual void ContinuousRender()
        {
            // to be implemented by child classes
        }

        public void DeleteButtonClicked()
        {
            OnDeleteButtonClicked?.Invoke(this, EventArgs.Empty);
        }

        public void OnManipulationEnd()
        {
            ManipulationEnded?.Invoke(this);
        }

        public void OnManipulationStart()
        {
            ManipulationStarted?.Invoke(this);
        }

        /// <summary>
        /// Returns 0 when the Ids match and -1 for any two different Ids, whichever object is
        /// compared first.
        /// </summary>
        public int CompareTo(BaseDrawObject other)
        {
            if (Id == other.Id)
            {
                return 0;
            }

            return -1;
        }

        #endregion
    }
}
