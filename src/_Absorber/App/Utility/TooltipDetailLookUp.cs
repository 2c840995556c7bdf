/*
 * Asset that maps model types and group IDs to tooltip looks: a sprite, a backplate shape (mesh,
 * material, offset, font range) and a backplate colour. Shape data takes two steps: model type to
 * shape type, then shape type to Shape. The inspector arrays are turned into dictionaries on the
 * first getter call that needs them. Getters fall back to the default fields when a key is
 * missing.
 */
using System.Collections.Generic;
using _Absorber.Infrastructure.AbsorberApp.Model;
using Sirenix.OdinInspector;
using UnityEngine;

namespace _Absorber.App.Utility {
    [CreateAssetMenu(fileName = "TooltipDetailLookUp", menuName = "ScriptableObjects/TooltipDetailLookUp")]
    public class TooltipDetailLookUp : SerializedScriptableObject {
        [System.Serializable]
        public enum ShapeType {
            Square,
            Circle,
            Triangle,
            Diamond,
            House,
            Hexagon,
            Rectangle,
            Rhombus
        }

        [System.Serializable]
        public struct Shape {
            public Vector2 MinMaxFont;
            public Vector3 TooltipOffset;
            public Material backplateMaterial;
            public Mesh backPlateMesh;
        }

        [System.Serializable]
        public struct ToolTipDefaultSprite {
            public ModelType ModelType;
            public Sprite Sprite;
        }

        [System.Serializable]
        public struct ToolTipBackPlateShape {
            public ModelType ModelType;
            public ShapeType ShapeType;
        }

        [System.Serializable]
        public struct ToolTipBackPlateColor {
            public string GroupID;
            public Color Color;
        }

        [SerializeField] Sprite defaultSprite;
        [SerializeField] Mesh defaultMesh;
        [SerializeField] Color defaultColor;
        [SerializeField] Material defualtMaterial;
        [SerializeField] Vector3 defualtOffset;
        [SerializeField] Vector2 defualtMinMaxFont;
        [SerializeField] ToolTipDefaultSprite[] toolTipSprites;

        [Space]
        [SerializeField] ToolTipBackPlateShape[] toolTipBackPlateMeshs;

        [Space]
        [SerializeField] ToolTipBackPlateColor[] toolTipBackPlateColors;

        [Space]
        [SerializeField] Dictionary<ShapeType, Shape> shapes = new Dictionary<ShapeType, Shape>();

        /// <summary>
        /// Each dictionary is null until its first lookup and is built only while null, so later
        /// array edits are not seen by an already built dictionary.
        /// </summary>
        Dictionary<ModelType, Sprite> spriteLUT;
        Dictionary<string, Color> colorLUT;
        Dictionary<ModelType, ShapeType> shapeLUT;

        /// <summary>
        /// Warns for each shape entry that has no material or no mesh assigned.
        /// </summary>
        private void OnValidate() {
            foreach (var shapeKey in shapes.Keys) {
                if (shapes[shapeKey].backplateMaterial == null)
                    Debug.LogWarning($"backplateMaterial of {shapeKey} isn't assigned!", this);
                if (shapes[shapeKey].backPlateMesh == null)
                    Debug.LogWarning($"backPlateMesh of {shapeKey} isn't assigned!", this);
            }
        }

        void BuildSpriteLUT() {
            spriteLUT = new Dictionary<ModelType, Sprite>();
            // Dictionary.Add throws on a duplicate key, so each model type may appear only once
            // here. The same holds for the shape and colour arrays.
            foreach (var config in toolTipSprites)
                spriteLUT.Add(config.ModelType, config.Sprite);
        }

        void BuildShapeLUT() {
            shapeLUT = new Dictionary<ModelType, ShapeType>();
            foreach (var config in toolTipBackPlateMeshs)
                shapeLUT.Add(config.ModelType, config.ShapeType);
        }

        void BuildColorLUT() {
            colorLUT = new Dictionary<string, Color>();
            foreach (var config in toolTipBackPlateColors)
                colorLUT.Add(config.GroupID, config.Color);
        }

        public Sprite GetSprite(ModelType modelType) {
            if (spriteLUT == null) BuildSpriteLUT();
            if (!spriteLUT.ContainsKey(modelType)) return defaultSprite;
            return spriteLUT[modelType];
        }

        public Mesh GetBackPlateMesh(ModelType modelType) {
            if (shapeLUT == null) BuildShapeLUT();
            if (!shapeLUT.ContainsKey(modelType)) return defaultMesh;

            // A model type mapped to a shape type with no entry in shapes makes GetShape throw
            // KeyNotFoundException.
            var shape = GetShape(modelType);
            return shape.backPlateMesh;
        }

        public Material GetBackPlateMaterial(ModelType modelType) {
            if (shapeLUT == null) BuildShapeLUT();
            if (!shapeLUT.ContainsKey(modelType)) return defualtMaterial;

            var shape = GetShape(modelType);
            return shape.backplateMaterial;
        }

        public Vector3? GetToolTipOffset(ModelType modelType) {
            if (shapeLUT == null) BuildShapeLUT();
            // An unmapped model type gives null, not defualtOffset.
            if (!shapeLUT.ContainsKey(modelType)) return null;

            var shape = GetShape(modelType);
            return shape.TooltipOffset;
        }

        public Vector2 GetFontsSizes(ModelType modelType) {
            if (shapeLUT == null) BuildShapeLUT();
            if (!shapeLUT.ContainsKey(modelType)) return defualtMinMaxFont;

            var shape = GetShape(modelType);
            // A zero font range counts as unset. For example, (0,0) returns defualtMinMaxFont,
            // while (10,24) is returned as is.
            return shape.MinMaxFont == Vector2.zero ? defualtMinMaxFont : shape.MinMaxFont;
        }

        Shape GetShape(ModelType modelType) {
            var shapeType = shapeLUT[modelType];
            return shapes[shapeType];
        }

        public Color GetBackPlateColor(string groupID) {
            if (colorLUT == null) BuildColorLUT();
            // An unknown group gets defaultColor. A null group ID throws from the dictionary.
            if (!colorLUT.ContainsKey(groupID)) return defaultColor;

            return colorLUT[groupID];
        }
    }
}
