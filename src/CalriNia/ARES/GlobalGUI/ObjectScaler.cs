/*
 * Stretches a nine-part frame of corners, edges and centre to a target scale, places the parts and
 * can give them all one material set. ScaleObect scales each edge piece only along its stretch
 * axis and the centre along both, then sets local positions from StandardCornerScale and Scale.
 * SetMaterial copies Materials to the first MeshRenderer under each part. With DeleteOnAwake set,
 * the component removes itself when Awake runs.
 */
using System;
using UnityEngine;

namespace CalriNia.ARES.GlobalGUI
{
    public class ObjectScaler : MonoBehaviour
    {
        public bool DeleteOnAwake = true;
        [UnityEngine.Space(10)]
        public Vector3 Scale = Vector3.one;
        public Vector3 StandardCornerScale = Vector3.one;
        public Vector3 Offset = Vector3.zero;
        public Material[] Materials;
        [Header("Related Objects")]
        public RelatedTransforms RelatedObjects;

        public void ScaleObect()
        {
            // Corners keep unit x and y, top and bottom edges stretch in x, side edges stretch in
            // y and the centre stretches in both, and every part takes Scale.z. With Scale (3, 2,
            // 1), TopMid gets (3, 1, 1) and CenterLeft gets (1, 2, 1).
            var widthScale = new Vector3(Scale.x, 1f, Scale.z);
            var heightScale = new Vector3(1f, Scale.y, Scale.z);
            var centerScale = new Vector3(1f, 1f, Scale.z);
            
	        ScaleTransform(RelatedObjects.TopLeft, centerScale);
	        ScaleTransform(RelatedObjects.TopMid, widthScale);
	        ScaleTransform(RelatedObjects.TopRight, centerScale);
	        
	        ScaleTransform(RelatedObjects.CenterLeft, heightScale);
	        ScaleTransform(RelatedObjects.CenterMid, Scale);
	        ScaleTransform(RelatedObjects.CenterRight, heightScale);
	        
	        ScaleTransform(RelatedObjects.BottomLeft, centerScale);
	        ScaleTransform(RelatedObjects.BottomMid, widthScale);
	        ScaleTransform(RelatedObjects.BottomRight, centerScale);

	        var X = StandardCornerScale.x;
	        var Y = StandardCornerScale.y;
	        // These are the offsets for the right column and the bottom row. With Scale (3, 2, 1)
	        // and StandardCornerScale (1, 1, 1): x = -3 + 7 * 1 = 4 and y = -2 + 5 * 1 = 3.
	        var y = -Scale.y + (2f * Scale.y + 1) * StandardCornerScale.y;
	        var x = -Scale.x + (2f * Scale.x + 1) * StandardCornerScale.x;

            // Positions are absolute and set z to 0, replacing any earlier local position; the
            // left and middle columns share X, and the top and centre rows share Y.
            MoveTransform(RelatedObjects.TopLeft, new Vector3(X, Y, 0f));
            MoveTransform(RelatedObjects.TopMid, new Vector3(X, Y, 0f));
            MoveTransform(RelatedObjects.TopRight, new Vector3(x, Y, 0f));
            MoveTransform(RelatedObjects.CenterLeft, new Vector3(X, Y, 0f));
            MoveTransform(RelatedObjects.CenterMid, new Vector3(X, Y, 0f));
            MoveTransform(RelatedObjects.CenterRight, new Vector3(x, Y, 0f));
            MoveTransform(RelatedObjects.BottomLeft, new Vector3(X, y, 0f));
            MoveTransform(RelatedObjects.BottomMid, new Vector3(X, y, 0f));
            MoveTransform(RelatedObjects.BottomRight, new Vector3(x, y, 0f));
        }

        /// <summary>
        /// Moves every part by Offset and then zeroes it, so a second call moves nothing.
        /// </summary>
        void SetOffset()
        {
            MoveTransform(RelatedObjects.TopLeft, Offset, true);
            MoveTransform(RelatedObjects.TopMid, Offset, true);
            MoveTransform(RelatedObjects.TopRight, Offset, true);
            MoveTransform(RelatedObjects.CenterLeft, Offset, true);
            MoveTransform(RelatedObjects.CenterMid, Offset, true);
            MoveTransform(RelatedObjects.CenterRight, Offset, true);
            MoveTransform(RelatedObjects.BottomLeft, Offset, true);
            MoveTransform(RelatedObjects.BottomMid, Offset, true);
            MoveTransform(RelatedObjects.BottomRight, Offset, true);

            Offset = Vector3.zero;
        }

        void MoveTransform(Transform movedTransform, Vector3 localPosition, bool additive = false)
        {
	        // Unassigned slots are skipped, so a frame may leave any of the nine parts empty.
	        if(movedTransform == null)
		        return;

	        if (additive)
	        {
		        movedTransform.localPosition += localPosition;
	        }
	        else
	        {
		        movedTransform.localPosition = localPosition;
	        }
        }

        void ScaleTransform(Transform scaledTransform, Vector3 scale)
        {
            if (scaledTransform == null)
                return;

            scaledTransform.localScale = scale;
        }

        public void SetMaterial()
        {
            SetMaterialToRenderer(RelatedObjects.TopLeft);
            SetMaterialToRenderer(RelatedObjects.TopMid);
            SetMaterialToRenderer(RelatedObjects.TopRight);
            SetMaterialToRenderer(RelatedObjects.CenterRight);
            SetMaterialToRenderer(RelatedObjects.BottomRight);
            SetMaterialToRenderer(RelatedObjects.BottomMid);
            SetMaterialToRenderer(RelatedObjects.BottomLeft);
            SetMaterialToRenderer(RelatedObjects.CenterLeft);
            SetMaterialToRenderer(RelatedObjects.CenterMid);
        }
        
        void SetMaterialToRenderer(Transform rendererTransform)
        {
	        if(rendererTransform == null)
		        return;

	        // Only the first MeshRenderer found on the part or its children gets the array;
	        // assigning sharedMaterials does not create per-renderer material instances.
	        var meshRenderer = rendererTransform.GetComponentInChildren<MeshRenderer>();
	        if(meshRenderer == null)
		        return;
	        
            meshRenderer.sharedMaterials = Materials;
        }

        void Awake()
        {
	        // Destroy(this) removes only this component, not its GameObject.
	        if(DeleteOnAwake)
				Destroy(this);
        }
        
        [Serializable]
        public class RelatedTransforms{
	        public Transform TopLeft, TopMid, TopRight;
	        public Transform CenterLeft, CenterMid, CenterRight;
	        public Transform BottomLeft, BottomMid, BottomRight;
        }
    }
}
