/*
 * Wraps an IsarClientCamera to pull the latest frames into one reused Texture2D and to switch the
 * camera on or off with a stored configuration and properties. The constructor prepares the
 * texture and the client. If the client cannot be created, _isar stays null, the camera methods do
 * nothing, and ProcessWebcamFeed returns null. Callers poll ProcessWebcamFeed, use EnableCamera,
 * DisableCamera or UpdateCameraConfiguration to change capture, and call Dispose to release the
 * client.
 */
using System;
using CalriNia.Isar;
using CalriNia.Isar.Native;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking
{
    public class IsarWebcamDataHandler
    {
        private static readonly int _supportedResolutionIndex = 12;
        
        private Texture2D _texture;
        private long _lastCaptureTimeNhs;
        private IsarClientCamera _isar;

        private int _textureWidth = (int) IsarClientCamera.DefaultConfiguration.width;
        private int _textureHeight = (int)IsarClientCamera.DefaultConfiguration.height;
        private TextureFormat _format = TextureFormat.RGB24;
        private CameraConfiguration _config = IsarClientCamera.SupportedResolutions[_supportedResolutionIndex];
        private CameraProperties _properties = IsarClientCamera.DefaultSettings;

        public IsarWebcamDataHandler()
        {
            // Texture setup accepts only RGB24. If it fails, the constructor returns before
            // creating the client.
            if (!SetupTexture(TextureFormat.RGB24, (int)_config.width, (int)_config.height)) return;
            try
            {
                _lastCaptureTimeNhs = 0;

                _isar = new IsarClientCamera();

                //Just use the default settings for now, apply configs and settings at a later point
                _properties = IsarClientCamera.DefaultSettings; 
                _config = IsarClientCamera.SupportedResolutions[_supportedResolutionIndex];
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        }

        private bool SetupTexture(TextureFormat format, int width, int height)
        {
            if (format != TextureFormat.RGB24)
            {
                Debug.LogError($"Format {format} is not supported!");
                return false;
            }

            _texture = new Texture2D(width, height, format, false);
            _format = format;
            _textureWidth = width;
            _textureHeight = height;

            return true;
        }

        public void UpdateCameraConfiguration(CameraProperties sentSettings, CameraConfiguration sentConfig)
        {
            // Disabling first and enabling only after storing the new values makes the camera
            // restart with those values.
            DisableCamera();
            _properties = sentSettings;
            _config = sentConfig;
            EnableCamera();
        }

        public IsarClientCameraData ProcessWebcamFeed()
        {
            if(_isar == null || !_isar.IsConnected) return null;

            var hasNewFrame = _isar.TryAcquireLatestFrame(out var frame, out var texFormat, out long timestampNhs, out var metadata, out var width, out var height);
            if (!hasNewFrame) return null;
            // A frame whose timestamp equals the stored capture time is not returned again.
            if (_lastCaptureTimeNhs == timestampNhs) return null;

            // The texture is rebuilt as an external texture over the native frame only when it is
            // missing or its size changes. Otherwise the existing texture is pointed at the new
            // frame, so the same instance is returned each time.
            if (_texture == null || width != _textureWidth || height != _textureHeight)
            {
                _textureWidth = width;
                _textureHeight = height;

                _texture = Texture2D.CreateExternalTexture(_textureWidth, _textureHeight, texFormat, false, false, frame);
   
            }
            else
            {
                _texture.UpdateExternalTexture(frame);
            }
            return new IsarClientCameraData(){ImageTexture = _texture, Metadata = metadata};
        }

        public void EnableCamera()
        {
            _isar?.Reconfigure(true, _config, _properties);
        }

        public void DisableCamera()
        {
            _isar?.Reconfigure(false, _config, _properties);
        }

        public void Dispose()
        {
            _isar?.Dispose();
        }
    }
}
