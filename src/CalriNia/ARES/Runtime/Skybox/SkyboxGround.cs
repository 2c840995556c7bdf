/*
 * Drives a ground shader: it takes the renderer's material once, sets its floor color from a saved
 * VR setting, and every frame pushes the main camera's position into the shader. SetColor and
 * SetFloorColorBySetting are public so the color can be changed or re-read from settings later.
 */
using CalriNia.ARES.Systems.ApplicationSettings;

using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.Rendering;

using UtilityBox.MixedReality;
using Zenject;

namespace CalriNia.ARES.Runtime.Skybox
{
    public class SkyboxGround : MonoBehaviour
    {
        [SerializeField]
        private FloorColorSelectorHandler _colorSelectorHandler;

        private readonly AresSettingSerializer _settingSerializer
            = new AresSettingSerializer(SettingCategory.VirtualReality.Id, null);

        private Transform _mainCamera;

        private Material _targetMaterial;

        /// <summary>
        /// Cached lazily; Unity's == null also counts a destroyed transform, so it is fetched again
        /// from CameraCache then.
        /// </summary>
        private Transform MainCamera
        {
            get
            {
                if (_mainCamera == null)
                {
                    _mainCamera = CameraCache.Main.transform;
                }

                return _mainCamera;
            }
        }

        /// <summary>
        /// Property IDs are resolved once, so the per-frame SetVector avoids a string lookup.
        /// </summary>
        private static readonly int UserPosition = Shader.PropertyToID("_UserPosition");

        private static readonly int FloorColor = Shader.PropertyToID("_FloorColor");

        private void Start()
        {
            // Get the material to apply this script's effects to
            RetrieveTargetMaterial();

            // Set floor color to previously selected by user
            SetFloorColorBySetting();
        }

        private void Update()
        {
            // Set the user's position every frame (or only on frames that the user moves, if you prefer)
            PassCameraPositionToGroundShader();
        }

        private void RetrieveTargetMaterial()
        {
            if (TryGetComponent(out Renderer rendererComponent))
            {
                // Renderer.material gives this renderer its own material instance, so changes here
                // don't reach other objects sharing the asset.
                _targetMaterial = rendererComponent.material;
            }
            else
            {
                Debug.Log("Did not find the material to apply Ground Grid effect to. Disabling this MonoBehaviour.", this);
                // Disabling stops Update, but Start still goes on to SetFloorColorBySetting, where
                // SetColor handles the null material.
                enabled = false;
            }
        }

        private void PassCameraPositionToGroundShader()
        {
            _targetMaterial.SetVector(UserPosition, MainCamera.position);
        }

        public void SetFloorColorBySetting()
        {
            string settingKey = "SkyboxGroundUiSelectedColor";

            // The stored integer is mapped to a color by _colorSelectorHandler.
            int colorIndex = _settingSerializer.GetIntData(settingKey);
            Color selectedColor = _colorSelectorHandler.GetColorFromIndex(colorIndex);

            SetColor(selectedColor);
        }

        public void SetColor(Color color)
        {
            if (_targetMaterial != null)
            {
                _targetMaterial.SetColor(FloorColor, color);
            }
            else
            {
                print("_targetMaterialis null");
            }
        }
    }
}
