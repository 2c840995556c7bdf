/*
 * Shows one image file in a panel that can be turned in quarter steps. Init stores the item and
 * loads the texture from the file's full system path, then sizes the raw image and its aspect
 * ratio fitter to the picture. Each OnRotate call advances the rotation state through Next and
 * rewrites the panel's z angle and scale. Opening the panel reapplies the current state, or
 * retries the load if no texture was obtained. Open and Close only toggle the GameObject, and
 * Delete destroys it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Dummiesman;
using CalriNia.ARES.GlobalGUI;
using Microsoft.MixedReality.Toolkit.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CalriNia.ARES.Systems.MultimediaTool.ImagePlayer
{
    public class ImageReaderUI : MultimediaPlayerBasePanelGUI
    {
        [SerializeField] private TMP_Text _titleText = null;
        [SerializeField] private RectTransform _viewerPanelObject = null;
        [SerializeField] private RawImage _viewerRawImage = null;
        [SerializeField] private Vector2 _scaleFactor = Vector2.zero;
        [SerializeField] private List<Interactable> buttonsListToDisableOnLoadingPage = new List<Interactable>();

        private Vector2 _defaultResolution = Vector2.zero;
        private Vector2 _currentResolution = Vector2.zero;
        private Texture2D _imageTexture = null;
        /// <summary>
        /// Starts at Default, the first enum value, and is changed only by Next, so the sequence is
        /// Default, 90, 180, 270, then Default again.
        /// </summary>
        private ImageRotation _currentRotation;
        private MultimediaItemData Value { get; set; } = null;

        private UnityEngine.UI.AspectRatioFitter _aspectRatioFitter = null;
        private float _aspectRatio;
        
        public enum ImageRotation
        {
            /// <summary>
            ///  Adds no transformation
            /// </summary>
            Default,
            /// <summary>
            /// Rotates transformation matrix by 90°
            /// </summary>
            Rotate90,
            /// <summary>
            /// Rotates transformation matrix by 180°
            /// </summary>
            Rotate180,
            /// <summary>
            /// Rotates transformation matrix by 270°
            /// </summary>
            Rotate270
        }

        /// <summary>
        /// A null item logs an error and returns before anything is loaded. The fitter is fetched
        /// before OpenFirstTime because CreateImage writes the aspect ratio into it.
        /// </summary>
        public override void Init(MultimediaItemData multimediaItem)
        {
            if (multimediaItem == null)
            {
                Debug.LogError("Multimedia Button Received Data Are Empty Or null");
                return;
            }

            _aspectRatioFitter = _viewerPanelObject.GetComponent<AspectRatioFitter>();
            Value = multimediaItem;
            OpenFirstTime();
        }

        /// <summary>
        /// CreateImage returns an already completed task, so the await continues at once. When
        /// loading fails the texture stays null and nothing else runs, and the next ShowPanel(true)
        /// tries again.
        /// </summary>
        private async void OpenFirstTime()
        {
            await CreateImage();
            if (_imageTexture != null)
            {
                InitUIData();
            }
        }

        public override void Open()
        {
            ShowPanel(true);
        }

        public override void Close()
        {
            ShowPanel(false);
        }

        public override void Delete()
        {
            Destroy(this.gameObject);
        }

        public override void UpdateData()
        {
        }
        private void ShowPanel(bool isShow)
        {
            gameObject.SetActive(isShow);
            if(isShow)
            {
                InitUIData();   
            }
        }
        /// <summary>
        /// Without a texture this retries the load. With a texture it reapplies the stored rotation
        /// without advancing it. The two methods cannot loop, because OpenFirstTime calls back only
        /// after a texture exists.
        /// </summary>
        private void InitUIData()
        {
            if (_imageTexture == null)
            {
                OpenFirstTime();
            }
            else
            {
                Rotate(false);   
            }
        }
        private Task CreateImage()
        {
            // The title comes from the item's URL, while the pixels are read from the file's full
            // system path.
            _titleText.text = Path.GetFileName(Value.URL);
            _imageTexture = ImageLoader.LoadTexture(Value.CurrentCalriNiaFile.FullSystemPath);

            if (_imageTexture == null)
            {
                return Task.CompletedTask;
            }
            // The float cast keeps the division from truncating. A 1920x1080 image gives about
            // 1.778, where integer division would give 1.
            _aspectRatio = _imageTexture.width / (float)_imageTexture.height;
            _aspectRatioFitter.aspectRatio = _aspectRatio;
            _viewerRawImage.texture = _imageTexture;
            // SetNativeSize sizes the raw image to the texture's pixel dimensions.
            _viewerRawImage.SetNativeSize();
            _defaultResolution.x = _imageTexture.width;
            _defaultResolution.y = _imageTexture.height;
            _currentResolution = _defaultResolution;
            return Task.CompletedTask;
        }
        /// <summary>
        /// With isFlip true the state first advances one quarter. With false the current state is
        /// only reapplied. Angles are negative multiples of 90, and the 0 and 180 cases set the
        /// scale back to 1, undoing the shrink applied at 90 or 270.
        /// </summary>
        private void Rotate(bool isFlip)
        {
            if (isFlip) Next();

            // The current euler angles and scale are read first, so only z, the x scale and the y
            // scale are replaced and every other component is kept.
            Vector3 rotVec = _viewerPanelObject.transform.eulerAngles;
            Vector3 scaleVector = _viewerPanelObject.transform.localScale;
            switch (_currentRotation)
            {
                case ImageRotation.Default:
                    _currentResolution = _defaultResolution;
                    rotVec.z = 0;
                    scaleVector.x = 1f;
                    scaleVector.y = 1f;
                    break;
                case ImageRotation.Rotate90:
                    _currentResolution.x = _defaultResolution.y;
                    _currentResolution.y = _defaultResolution.x;
                    rotVec.z = -90;
                    // At 90° and 270° the panel is scaled by the smaller of aspect and 1/aspect so
                    // the turned image fits the unturned frame. A 1920x1080 image and a 1080x1920
                    // image are both scaled to 0.5625.
                    scaleVector.x = Mathf.Min(_aspectRatio, 1f / _aspectRatio);
                    scaleVector.y = Mathf.Min(_aspectRatio, 1f / _aspectRatio);
                    break;
                case ImageRotation.Rotate180:
                    _currentResolution = _defaultResolution;
                    rotVec.z = -180;
                    scaleVector.x = 1f;
                    scaleVector.y = 1f;
                    break;
                case ImageRotation.Rotate270:
                    _currentResolution.x = _defaultResolution.y;
                    _currentResolution.y = _defaultResolution.x;
                    rotVec.z = -270;
                    scaleVector.x = Mathf.Min(_aspectRatio, 1f / _aspectRatio);
                    scaleVector.y = Mathf.Min(_aspectRatio, 1f / _aspectRatio);
                    break;
            }            

            _viewerPanelObject.transform.eulerAngles = rotVec;
            _viewerPanelObject.transform.localScale = scaleVector;
        }
        /// <summary>
        /// Returns the new state after advancing it. It returns null only for a value outside the
        /// four named states, and in that case the state is left unchanged.
        /// </summary>
        public ImageRotation? Next()
        {
            switch(_currentRotation)
            {
                case ImageRotation.Default:
                    return (_currentRotation = ImageRotation.Rotate90);
                case ImageRotation.Rotate90:
                    return (_currentRotation = ImageRotation.Rotate180);
                case ImageRotation.Rotate180:
                    return (_currentRotation = ImageRotation.Rotate270);
                case ImageRotation.Rotate270:
                    return (_currentRotation = ImageRotation.Default);
                default:
                    return null;
            }
        }
        public void UpdatePosition()
        {
            // Nothing is raised when no handler is attached.
            PositionMoved?.Invoke(Value);
        }
        public void OnRotate()
        {
            Rotate(true);    
        }
    }
}
