/*
 * Pairs a hierarchy model with its bounding box control and offers ways to reset, show, move back
 * or delete them.
 */
using CalriNia.ARES.Systems.Tools.BoundingBoxWidget;
using CalriNia.Services.HierarchyService;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.StackTool
{
    public class StackingElement
    {
        public HierarchyTreeElement Model;
        public BoundingBoxControl BoundingBox;

        /// <summary>
        /// When the box is present, it is unsubscribed from and hidden; both references are cleared
        /// either way.
        /// </summary>
        public void ResetBoundingBox()
        {
            if (BoundingBox != null)
            {
                BoundingBox.Unsubscribe(this);
            }

            if (BoundingBox != null)
            {
                BoundingBox.IsVisible = false;
            }

            BoundingBox = null;
            Model = null;
        }
        
        public void ResetPosition()
        {
            if (BoundingBox != null)
            {
                BoundingBox.ResetDefaultPosition();
            }
        }
        
        public void ShowBoundingBox(bool showBox)
        {
            if (BoundingBox != null)
            {
                BoundingBox.IsVisible = showBox;
            }
        }
        
        /// <summary>
        /// Needs Model and its ModelNode to be set. Unity destroys the GameObject at the end of the
        /// frame, and Model still refers to the node afterwards.
        /// </summary>
        public void DeleteModel()
        {
            Transform modelTransform = Model.ModelNode;
            
            if (modelTransform.gameObject != null)
            {
                GameObject.Destroy(modelTransform.gameObject);
            }
        }
        
        /// <summary>
        /// Needs Model, its node and BoundingBox to be set. It blanks the box's model name only
        /// when the node carries a BoxCollider, and unlike ResetBoundingBox it leaves the box's
        /// visibility as it is.
        /// </summary>
        public void DeleteBox()
        {
            if (Model.ModelNode.gameObject.GetComponent<BoxCollider>() != null)
            {
                BoundingBox.ModelName = "";
            }
            
            BoundingBox.Unsubscribe(this);
            BoundingBox = null;
            Model = null;
        }
        
        public bool HasModel()
        {
            return Model != null && Model.ModelNode != null;
        }
    }
}
