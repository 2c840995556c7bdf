/*
 * Pushes clipping state for up to five cross-section shapes into every material the
 * ObjectVisualizer currently reports: one plane, two boxes and two spheres. Setup runs three steps
 * in a fixed order: the on/off flag, the clipping side, then the transform data. Each step
 * compares against the container stored for that type, and Setup then stores the new one. The
 * constructor seeds each type with an inactive default, so change checks have something to compare
 * against from the start. Each step fetches the visualizer's current materials on its own and
 * skips destroyed ones. Box, sphere and plane each have their own writer for the transform.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using CalriNia.ARES.Systems.ObjectInteraction.CrossSection;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Visualization
{
    /// <summary>
    /// Writes plane, box and sphere clipping values into every current material. It remembers the
    /// last setup per cross-section type so unchanged values are not written again.
    /// </summary>
    public class CrossSectionSpecificVisualizer : INoModeSpecificVisualizer<CrossSectionVisualizeSetupContainer>, INoModeSpecificVisualizer
    {
        /// <summary>
        /// Property IDs for the first box. The 2-suffixed set below belongs to Box2. All IDs are
        /// resolved once in the constructor, so every write uses the int overloads instead of
        /// property names.
        /// </summary>
        private readonly int _clipBoxSideId;
        private readonly int _clipBoxSizeId;
        private readonly int _clipBoxInverseTransformId;
        private readonly int _clipBoxSideId2;
        private readonly int _clipBoxSizeId2;
        private readonly int _clipBoxInverseTransformId2;
        private readonly int _clipPlaneId;
        private readonly int _clipPlaneSideId;
        private readonly int _clipSphereId;
        private readonly int _clipSphereSideId;
        private readonly int _clipSphereId2;
        private readonly int _clipSphereSideId2;
        private readonly int _boxKeyword;
        private readonly int _boxKeyword2;
        private readonly int _sphereKeyword;
        private readonly int _sphereKeyword2;
        private readonly int _planeKeyword;
        /// <summary>
        /// Every write loops over this visualizer's current materials at call time. A material
        /// added later gets values only when a value changes or Setup runs with checkUpdate false.
        /// </summary>
        private readonly ObjectVisualizer _visualizer;

        /// <summary>
        /// Returns the container type this visualizer accepts through its generic interface.
        /// </summary>
        public Type Type => typeof(CrossSectionVisualizeSetupContainer);

        /// <summary>
        /// Filled with inactive defaults for all five types. Setup with any other type finds no
        /// entry and throws.
        /// </summary>
        private readonly Dictionary<CrossSectionType, CrossSectionVisualizeSetupContainer> _currentContainers = new();

        /// <summary>
        /// Nothing is written to materials here. Shaders keep their own values until the first
        /// Setup call for each type.
        /// </summary>
        public CrossSectionSpecificVisualizer(ObjectVisualizer visualizer)
        {
            _clipBoxSideId = Shader.PropertyToID("_ClipBoxSide");
            _clipBoxSizeId = Shader.PropertyToID("_ClipBoxSize");
            // Despite the keyword names, these are property IDs. ToggleClippingFeature writes them
            // as 0/1 floats; it never enables shader keywords.
            _boxKeyword = Shader.PropertyToID("_CLIPPING_BOX");
            _clipBoxInverseTransformId = Shader.PropertyToID("_ClipBoxInverseTransform");
            _clipBoxSideId2 = Shader.PropertyToID("_ClipBoxSide2");
            _clipBoxSizeId2 = Shader.PropertyToID("_ClipBoxSize2");
            _boxKeyword2 = Shader.PropertyToID("_CLIPPING_BOX2");
            _clipBoxInverseTransformId2 = Shader.PropertyToID("_ClipBoxInverseTransform2");
            _clipPlaneId = Shader.PropertyToID("_CrossSectionClipPlane");
            _planeKeyword = Shader.PropertyToID("_CROSSSECTION_CLIPPING_PLANE");
            _clipPlaneSideId = Shader.PropertyToID("_CrossSectionClipPlaneSide");
            _clipSphereId = Shader.PropertyToID("_ClipSphere");
            _sphereKeyword = Shader.PropertyToID("_CLIPPING_SPHERE");
            _clipSphereSideId = Shader.PropertyToID("_ClipSphereSide");
            _clipSphereId2 = Shader.PropertyToID("_ClipSphere2");
            _sphereKeyword2 = Shader.PropertyToID("_CLIPPING_SPHERE2");
            _clipSphereSideId2 = Shader.PropertyToID("_ClipSphereSide2");
            _visualizer = visualizer;
            FillContainers();
        }

        /// <summary>
        /// Overwrites by key, so calling it again resets each type to its inactive default without
        /// touching any material.
        /// </summary>
        private void FillContainers()
        {
            _currentContainers[CrossSectionType.Plane] = CrossSectionVisualizeSetupContainer.DefaultPlane;
            _currentContainers[CrossSectionType.Sphere] = CrossSectionVisualizeSetupContainer.DefaultSphere;
            _currentContainers[CrossSectionType.Sphere2] = CrossSectionVisualizeSetupContainer.DefaultSphere2;
            _currentContainers[CrossSectionType.Box] = CrossSectionVisualizeSetupContainer.DefaultBox;
            _currentContainers[CrossSectionType.Box2] = CrossSectionVisualizeSetupContainer.DefaultBox2;
        }

        /// <summary>
        /// Each step compares against the stored container, so it is replaced only at the end. Pass
        /// checkUpdate false to write everything, for example after the material set changed.
        /// </summary>
        public void Setup(CrossSectionVisualizeSetupContainer setupValue, bool checkUpdate = true)
        {
            // Trace for a Plane going from its default to active, side Inside, position (0,2,0):
            // the flag differs and is written as 1. Inside equals the default side, so no side is
            // written. The transform is sent because the stored container is inactive.
            SetKeyWords(setupValue, checkUpdate);
            SetClippingSide(setupValue, checkUpdate);
            UpdatedTransformDataUpdated(setupValue, checkUpdate);
            // Stores a copy. The next call compares against these values whether or not they were
            // uploaded.
            _currentContainers[setupValue.Type] = setupValue;
        }

        private void SetClippingSide(CrossSectionVisualizeSetupContainer setupValue, bool checkUpdate = true)
        {
            var newSide = setupValue.Side;
            var currentSide = _currentContainers[setupValue.Type].Side;
            // Only the side is compared here. An unchanged side writes nothing, even when IsActive
            // changes in the same call.
            if (checkUpdate && newSide == currentSide)
            {
                return;
            }

            switch (setupValue.Type)
            {
                case CrossSectionType.Box:
                    ToggleClippingSide(_clipBoxSideId, newSide);
                    break;
                case CrossSectionType.Box2:
                    ToggleClippingSide(_clipBoxSideId2, newSide);
                    break;
                case CrossSectionType.Plane:
                    ToggleClippingSide(_clipPlaneSideId, newSide);
                    break;
                case CrossSectionType.Sphere:
                    ToggleClippingSide(_clipSphereSideId, newSide);
                    break;
                case CrossSectionType.Sphere2:
                    ToggleClippingSide(_clipSphereSideId2, newSide);
                    break;
            }
        }

        private void ToggleClippingSide(int sideID, ClippingSide clippingSide)
        {
            // Returns with a warning instead of throwing. Setup still goes on and stores the new
            // container, so later calls treat these values as already written.
            if (_visualizer == null)
            {
                Debug.LogWarning("Visualizer null.");
                return;
            }

            // The set is fetched again on every toggle, so it reflects the visualizer at the
            // moment of the call.
            foreach (var mat in _visualizer.GetAllCurrentMaterials())
            {
                if (mat)
                {
                    // The enum is written as a float, so the shader sees the enum's integer value.
                    mat.SetFloat(sideID, (int)clippingSide);
                }
            }
        }

        private void SetKeyWords(CrossSectionVisualizeSetupContainer setupValue, bool checkUpdate = true)
        {
            var newActive = setupValue.IsActive;
            var currentActive = _currentContainers[setupValue.Type].IsActive;
            // Only a change of IsActive writes the flag. Turning a section off writes 0 but leaves
            // its last transform values in the materials.
            if (checkUpdate && newActive == currentActive)
            {
                return;
            }

            switch (setupValue.Type)
            {
                case CrossSectionType.Box:
                    ToggleClippingFeature(newActive, _boxKeyword);
                    break;
                case CrossSectionType.Box2:
                    ToggleClippingFeature(newActive, _boxKeyword2);
                    break;
                case CrossSectionType.Plane:
                    ToggleClippingFeature(newActive, _planeKeyword);
                    break;
                case CrossSectionType.Sphere:
                    ToggleClippingFeature(newActive, _sphereKeyword);
                    break;
                case CrossSectionType.Sphere2:
                    ToggleClippingFeature(newActive, _sphereKeyword2);
                    break;
            }
        }

        private void ToggleClippingFeature(bool keywordOn, int keyWord)
        {
            if (_visualizer == null)
            {
                // Logged as an error, unlike the warning in ToggleClippingSide, but it also
                // returns without throwing.
                Debug.LogError("ToggleClippingFeature(): visualizer null");
                return;
            }

            foreach (var mat in _visualizer.GetAllCurrentMaterials())
            {
                if (mat)
                {
                    mat.SetFloat(keyWord, keywordOn ? 1 : 0);
                }
            }
        }

        private void UpdatedTransformDataUpdated(CrossSectionVisualizeSetupContainer setupValue, bool checkUpdate = true)
        {
            // An inactive section uploads no transform, but Setup still stores its values as the
            // current container.
            if (!setupValue.IsActive)
            {
                return;
            }

            // Without checkUpdate, every active call uploads. With it, an inactive stored
            // container counts as changed. So reactivating a section resends its transform even if
            // position, rotation and scale match the old values.
            var changed = true;
            if (checkUpdate)
            {
                var current = _currentContainers[setupValue.Type];
                // Unity's == for Vector3 and Quaternion compares approximately, so a very small
                // move or turn may not count as a change and is not uploaded.
                changed = !current.IsActive ||
                          setupValue.WorldPosition != current.WorldPosition ||
                          setupValue.WorldRotation != current.WorldRotation ||
                          setupValue.WorldScale != current.WorldScale;
            }

            if (!changed)
            {
                return;
            }

            switch (setupValue.Type)
            {
                case CrossSectionType.Box:
                    SetMaterialForPrimitive(SetMaterialForBox, setupValue);
                    break;
                case CrossSectionType.Box2:
                    SetMaterialForPrimitive(SetMaterialForBox2, setupValue);
                    break;
                case CrossSectionType.Plane:
                    SetMaterialForPrimitive(SetMaterialForPlane, setupValue);
                    break;
                case CrossSectionType.Sphere:
                    SetMaterialForPrimitive(SetMaterialForSphere, setupValue);
                    break;
                case CrossSectionType.Sphere2:
                    SetMaterialForPrimitive(SetMaterialForSphere2, setupValue);
                    break;
            }
        }

        /// <summary>
        /// A null method or a destroyed material is skipped, not written.
        /// </summary>
        private void SetMaterialForPrimitive(Action<Material, CrossSectionVisualizeSetupContainer> method,
            CrossSectionVisualizeSetupContainer setupValue)
        {
            // The same shape writer runs once for each live material, with the same container each
            // time.
            foreach (var mat in _visualizer.GetAllCurrentMaterials())
            {
                if (mat && method != null)
                {
                    method(mat, setupValue);
                }
            }
        }

        /// <summary>
        /// Box and Box2 share one writer and differ only in the property IDs passed to it.
        /// </summary>
        private void SetMaterialForBox(Material material, CrossSectionVisualizeSetupContainer setupValue)
        {
            SetMaterialForBox(material, setupValue, _clipBoxSizeId, _clipBoxInverseTransformId);
        }

        private void SetMaterialForBox2(Material material, CrossSectionVisualizeSetupContainer setupValue)
        {
            SetMaterialForBox(material, setupValue, _clipBoxSizeId2, _clipBoxInverseTransformId2);
        }

        private void SetMaterialForBox(Material material, CrossSectionVisualizeSetupContainer setupValue,
            int clipBoxSizeID, int clipBoxInverseTransformID)
        {
            // The shader gets half extents. Scale (2,4,6) becomes (1,2,3).
            var halfSize = setupValue.WorldScale * 0.5f;
            // SetVector takes a Vector4, so the half extents go in xyz with w set to 0.
            material.SetVector(clipBoxSizeID, new Vector4(halfSize.x, halfSize.y, halfSize.z, 0f));
            // Unit scale keeps the box size out of the matrix, since size is sent on its own.
            var inverseTransform = Matrix4x4.TRS(setupValue.WorldPosition, setupValue.WorldRotation, Vector3.one).inverse;
            // Example with position (1,0,0) and no rotation: world point (1.5,0,0) maps to
            // (0.5,0,0) in box space.
            material.SetMatrix(clipBoxInverseTransformID, inverseTransform);
        }

        /// <summary>
        /// Sphere and Sphere2 share one writer and differ only in the property they write.
        /// </summary>
        private void SetMaterialForSphere(Material material, CrossSectionVisualizeSetupContainer setupValue)
        {
            SetMaterialForSphere(material, setupValue, _clipSphereId);
        }

        private void SetMaterialForSphere2(Material material, CrossSectionVisualizeSetupContainer setupValue)
        {
            SetMaterialForSphere(material, setupValue, _clipSphereId2);
        }

        private void SetMaterialForSphere(Material material, CrossSectionVisualizeSetupContainer setupValue, int clipSphereID)
        {
            var halfSize = setupValue.WorldScale * 0.5f;
            // The radius is the largest half extent and rotation is ignored. Scale (2,4,6) gives
            // radius 3.
            var radius = Mathf.Max(Mathf.Max(halfSize.x, halfSize.y), halfSize.z);
            var position = setupValue.WorldPosition;
            // Center goes in xyz and radius in w, packed into one vector. The side is written
            // separately.
            material.SetVector(clipSphereID, new Vector4(position.x, position.y, position.z, radius));
        }

        private void SetMaterialForPlane(Material material, CrossSectionVisualizeSetupContainer setupValue)
        {
            // The plane's normal is the widget's rotated up axis. w is the normal's dot product
            // with the position.
            var normal = setupValue.WorldRotation * Vector3.up;
            // With no rotation and position (0,2,0), the plane is (0,1,0,2).
            var plane = new Vector4(normal.x, normal.y, normal.z, Vector3.Dot(normal, setupValue.WorldPosition));
            // Only the plane vector is written here. The side and on/off flag come from their own
            // steps.
            material.SetVector(_clipPlaneId, plane);
        }
    }

    /// <summary>
    /// A value type, so the visualizer stores a copy and later edits to the caller's copy do not
    /// reach it. IsActive can only be set through the constructor.
    /// </summary>
    public struct CrossSectionVisualizeSetupContainer
    {
        public readonly bool IsActive;

        /// <summary>
        /// Setup uses Type as the key under which the container is stored. It also chooses which
        /// property IDs are written.
        /// </summary>
        public CrossSectionType Type;
        public ClippingSide Side;

        /// <summary>
        /// The box uses position, rotation and scale. The sphere ignores rotation and the plane
        /// ignores scale.
        /// </summary>
        public Vector3 WorldPosition;
        public Quaternion WorldRotation;
        public Vector3 WorldScale;

        /// <summary>
        /// isActive defaults to true, so a container built without it switches its feature on at
        /// the next Setup of that type.
        /// </summary>
        public CrossSectionVisualizeSetupContainer(CrossSectionType type, ClippingSide side, Vector3 worldPosition,
            Quaternion worldRotation, Vector3 worldScale, bool isActive = true)
        {
            Type = type;
            Side = side;
            WorldPosition = worldPosition;
            WorldRotation = worldRotation;
            WorldScale = worldScale;
            IsActive = isActive;
        }

        /// <summary>
        /// All defaults are inactive with zero transform, so the first active Setup of each type
        /// always toggles its feature on.
        /// </summary>
        public static readonly CrossSectionVisualizeSetupContainer DefaultPlane =
            new CrossSectionVisualizeSetupContainer(CrossSectionType.Plane, ClippingSide.Inside, Vector3.zero,
                Quaternion.identity, Vector3.zero, false);

        /// <summary>
        /// Like DefaultPlane, this has side Inside. An active first Setup with Inside therefore
        /// writes no side value while checkUpdate is true.
        /// </summary>
        public static readonly CrossSectionVisualizeSetupContainer DefaultBox =
            new CrossSectionVisualizeSetupContainer(CrossSectionType.Box, ClippingSide.Inside, Vector3.zero,
                Quaternion.identity, Vector3.zero, false);
        public static readonly CrossSectionVisualizeSetupContainer DefaultBox2 =
            new CrossSectionVisualizeSetupContainer(CrossSectionType.Box2, ClippingSide.Inside, Vector3.zero,
                Quaternion.identity, Vector3.zero, false);

        public static readonly CrossSectionVisualizeSetupContainer DefaultSphere =
            new CrossSectionVisualizeSetupContainer(CrossSectionType.Sphere, ClippingSide.Inside, Vector3.zero,
                Quaternion.identity, Vector3.zero, false);
        public static readonly CrossSectionVisualizeSetupContainer DefaultSphere2 =
            new CrossSectionVisualizeSetupContainer(CrossSectionType.Sphere2, ClippingSide.Inside, Vector3.zero,
                Quaternion.identity, Vector3.zero, false);
    }
}
