/*
 * Base for notation annotations placed with the cursor. Initialize names the object, stores the
 * cursor and lets the subclass set the first point, and Update calls ContinuousRender while
 * drawing. EndDrawing adds a box collider, turns on the bounds control, manipulator and grabbable,
 * and then places the delete button below the collider. Delete clicks are passed on through
 * OnDeleteButtonClicked. Unlike BaseDrawObject, this base sets no id, color or thickness and does
 * not reset the transform.
 */
using System;
using CalriNia.ARES.Systems.ContentCreation.Measurement;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;


namespace CalriNia.ARES.Systems.ObjectInteraction.Annotation
{
    public abstract class BaseNotationObject : MonoBehaviour
    {
        #region Protected Variables

        [SerializeField] protected GameObject _drawObject;

        [SerializeField] private DeleteButtonBehaviour _deleteButton;
        [SerializeField] protected ObjectManipulator _objectManipulator;
        [SerializeField] protected NearInteractionGrabbable _nearInteractionGrabbable;
        protected Microsoft.MixedReality.Toolkit.UI.BoundsControl.BoundsControl _boundsControl;

        protected Transform _cursorTransform;
        protected bool _isDrawing;

        #endregion

        protected abstract string DRAWOBJECT_NAME { get; }

        #region Events

        public event EventHandler OnDeleteButtonClicked;

        #endregion

        #region Methods

        public virtual void Initialize(Transform cursorTransform, int drawCounter)
        {
            name = DRAWOBJECT_NAME + " " + drawCounter.ToString();

            _cursorTransform = cursorTransform;

            SetFirstPoint(cursorTransform.position);
            _boundsControl = GetComponentInChildren<Microsoft.MixedReality.Toolkit.UI.BoundsControl.BoundsControl>();
        }

        protected virtual void SetFirstPoint(Vector3 firstPoint)
        {
            // to be implemented by child classes
        }

        /// <summary>
        /// SetBoundingBox must run before SetDeleteButton, which reads the BoxCollider that
        /// SetCollider adds.
        /// </summary>
        public virtual void EndDrawing()
        {
            _isDrawing = false;
            SetBoundingBox();
            SetDeleteButton();
        }

        /// <summary>
        /// The button sits below the collider center by half the object collider's height, plus
        /// half the button collider's height, plus 0.007. Heights of 0.05 and 0.02 give 0.025 +
        /// 0.01 + 0.007 = 0.042. These are collider sizes without transform scale, subtracted along
        /// world Y.
        /// </summary>
        private void SetDeleteButton()
        {
            _deleteButton.Enabled = true;
            var boxColliderCenter = _drawObject.transform.TransformPoint(_drawObject.gameObject.GetComponent<BoxCollider>().center);

            // we also want to calculate the 'half' height of the delete button so it appears
            // flushed below/behind the text box object box collider
            var dBheight = (_drawObject.gameObject.GetComponent<BoxCollider>().size.y / 2) +
                           _deleteButton.GetComponent<BoxCollider>().size.y / 2;
            var deleteButtonOffset = 0.007f;
            var offSet = new Vector3(0, dBheight + deleteButtonOffset, 0);

            //Place the DeleteButton underneath
            var deleteButtonTransform = _deleteButton.transform;
            deleteButtonTransform.position = boxColliderCenter - offSet;
        }


        protected virtual void SetBoundingBox()
        {
            SetCollider();
            _boundsControl.enabled = true;
            _boundsControl.Target = _drawObject.gameObject;
            _boundsControl.Active = true; // Show the bounding box after drawing so user can resize right away
            _objectManipulator.enabled = true;
            // The manipulator moves this root transform, so the draw object and the delete button
            // move together.
            _objectManipulator.HostTransform = transform;
            _nearInteractionGrabbable.enabled = true;
        }

        protected virtual void SetCollider()
        {
            _drawObject.gameObject.AddComponent<BoxCollider>();
        }

        protected virtual void Update()
        {
            // There is no cursor null check here; ContinuousRender runs whenever _isDrawing is
            // true.
            if (_isDrawing)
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

        #endregion
    }
}
