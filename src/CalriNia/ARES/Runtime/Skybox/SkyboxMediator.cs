/*
 * Keeps the scene skybox and its ground object in line with the connected XR device and the stored
 * VirtualReality settings. Initialize must run before the other calls: it creates the custom
 * skybox loader, fetches the platform provider, subscribes to platform and settings changes, and
 * applies the skybox for the current remote device type. On an OpenXR remote device, the stored
 * "Surrounding" index picks a material and the ground is shown; on other device types only the
 * ground is hidden. Indices at or past the built-in count also ask the loader for a custom image
 * file, and fall back to the first material when no file is found.
 */
using CalriNia.ARES.Systems.ApplicationSettings;
using CalriNia.Isar.Native;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Services;
using System.IO;
using UnityEngine;
using Cysharp.Threading.Tasks;
using System;
using CalriNia.VeldeLin.Core.Platform;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using UtilityBox;

namespace CalriNia.ARES.Runtime.Skybox
{
    public class SkyboxMediator : BaseCalnoDexMediator
    {
        [SerializeField]
        Material[] _skyboxMaterials;
        [SerializeField]
        Skybox.SkyboxGround _skyboxGround;
        
        const bool DEBUG_MODE = false;
        Material _customSkyboxMaterial;
        ICalriNiaPlatformProvider _platformProvider;
        int _skyboxSelectionIndex;
        Camera _sceneCamera;
        /// <summary>
        /// Number of built-in choices. UI indices from this value up refer to custom skybox files,
        /// so UI index 4 is custom file 1.
        /// </summary>
        int inbuiltSkyboxCount = 3;
        
        CustomSkyboxLoader _customSkyboxLoader;
        IsarDeviceType _currentRemoteDeviceType;
        public SkyboxGround Ground => _skyboxGround;
        ICalnoDexSettingsProvider _appSettingsProvider =>
            CalnoDex.ApplicationSettingsProvider;
        public CustomSkyboxLoader SkyboxLoader => _customSkyboxLoader;

        public Material CustomSkyboxMaterial
        {
            get => _customSkyboxMaterial;
            set => _customSkyboxMaterial = value;
        }
        public override void Initialize()
        {
            base.Initialize();
            _customSkyboxLoader = new CustomSkyboxLoader(this);

            _sceneCamera = Camera.main;
            _platformProvider = CalnoDex.GetService<ICalriNiaPlatformProvider>();
            CustomSkyboxMaterial = _skyboxMaterials.LastItem();
            _platformProvider.XrPlatformChanged += PlatformProvider_XrPlatformChanged;
            _appSettingsProvider.SettingsDataChanged += SettingsProvider_SettingsChanged;
            _currentRemoteDeviceType = _platformProvider.MixedRealityPlatform.RemoteDeviceType;
            SetSkyboxForXrDevice(_currentRemoteDeviceType);
        }

        private void SettingsProvider_SettingsChanged(IParsedSettingsContainer container, bool isDirty)
        {
            // Settings changes are applied only while the remote device is OpenXR, and only for
            // the VirtualReality category; other categories are ignored.
            var isRemoteDevice = _platformProvider.MixedRealityPlatform.RemoteDeviceType == IsarDeviceType.OpenXR;

            if (container.Category.Equals(SettingCategory.VirtualReality.Id) && isRemoteDevice)
            {
                SetSkyboxFromPersistentData();
            }
        }

        private void PlatformProvider_XrPlatformChanged(object sender, ICalriNiaXRPlatform xrPlatform)
        {
            _currentRemoteDeviceType = xrPlatform.StreamConnectionInfo.ConnectionInfo.remoteDeviceType;
            SetSkyboxForXrDevice(_currentRemoteDeviceType);
        }

        public void SetSkyboxForXrDevice(IsarDeviceType? xrDevice = null)
        {
            // The branch below tests the _currentRemoteDeviceType field.
            xrDevice = xrDevice ?? _currentRemoteDeviceType;

            if (_currentRemoteDeviceType == IsarDeviceType.OpenXR)
            {
                SetSkyboxFromPersistentData();
            }
            else
            {
                // For any non-OpenXR device this only hides the ground; RenderSettings.skybox
                // keeps whatever material it already had.
                SetEnableSkyboxSettings(false);
            }
        }

        public void SetSkyboxFromPersistentData()
        {
            // The index is cached in _skyboxSelectionIndex before the material is applied.
            _skyboxSelectionIndex = GetPersistantSkyboxSelectionIndex();
            SetSkyboxMaterial(_skyboxSelectionIndex);
        }

        public int GetPersistantSkyboxSelectionIndex()
        {
            int value = 0; //set default case if nothing is in the settings
            IParsedSettingsContainer container = _appSettingsProvider.GetParsedSettingsContainer(SettingCategory.VirtualReality.Id);

            string key = "Surrounding";
            // Falls back to 0, the first built-in skybox, when the container has no "Surrounding"
            // entry. The cast needs the stored object to be a boxed int, otherwise it throws
            // InvalidCastException.
            if (container.Settings.ContainsKey(key))
            {
                value = (int)container.Settings[key];
            }

            return value;
        }
        
        Material GetSkyboxMaterial(int skyboxUiSelectionIndex)
        {
            // Clamped to 0..inbuiltSkyboxCount inclusive: -2 gives 0 and 7 gives 3, so every
            // custom selection first shows the material at index 3.
            skyboxUiSelectionIndex = Math.Clamp(skyboxUiSelectionIndex, 0, inbuiltSkyboxCount);
            return _skyboxMaterials[skyboxUiSelectionIndex];
        }

        ///////////
        //CUSTOM SKYBOX STUFF

        async void SetSkyboxMaterial(int skyboxSelectionUiIndex)
        {
            SetEnableSkyboxSettings(true);

            // Set before the await, so a material is shown at once even while a custom file is
            // still being looked up.
            RenderSettings.skybox = GetSkyboxMaterial(skyboxSelectionUiIndex);

            
            if (skyboxSelectionUiIndex >= inbuiltSkyboxCount)
            {
                // Subtracting the built-in count turns the UI index into the loader's index, so UI
                // index 5 becomes custom index 2.
                int customSkyboxIndex = skyboxSelectionUiIndex - inbuiltSkyboxCount;
                
                FileInfo customSkyboxFileInfo = await _customSkyboxLoader.GetCustomSkyboxFileInfo(customSkyboxIndex);

                if (customSkyboxFileInfo != null)
                {
                    SkyboxLoader.LoadCustomSyboxTexture(customSkyboxFileInfo);
                }
                else
                {
                    print("fileInfo of custom skybox is null. Setting first inbuilt skybox now");
                    // When no file is found, the scene falls back to built-in material 0.
                    RenderSettings.skybox = GetSkyboxMaterial(0);
                }
            }
            
        }

        /// <summary>
        /// Both branches only switch the ground object; the skybox material is not touched here.
        /// </summary>
        void SetEnableSkyboxSettings(bool enable)
        {
            if (enable)
            {
               SetEnableGround(true);
            }
            else
            {
                SetEnableGround(false);
            }
        }

        void SetEnableGround(bool enable)
        {
            _skyboxGround.gameObject.SetActive(enable);
        }
        
        
    }
}
