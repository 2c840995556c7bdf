/*
 * Renders the main camera into an offscreen texture and writes the image to disk as JPG, PNG, PPM
 * or raw bytes. A capture happens on request, on a key press, or on every frame while a second key
 * is held. A request only sets a flag; the next Update reads the pixels on the main thread and
 * hands the encoded bytes to a background thread that writes the file. After AttachmentManager
 * reports it is initialized, attached parts and confirmed modular steps each queue a capture while
 * DoAutoScreenshots is on, named by FileNameHelper.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using CalriNia.Assembly.Attachments;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.ModularSystem.Core;
using CalriNia.Assembly.Recording.Utilities;
using UnityEngine;

namespace CalriNia.Assembly.Recording.Screenshot
{
    // http://answers.unity.com/answers/1000259/view.html

    /// <summary>
    /// Small component for capturing screenshots.<br/>
    /// </summary>
    public class ScreenshotRecorder : MonoBehaviour
    {
        /// <summary>
        /// Read only when the render targets are created. Changing it after the first capture has
        /// an effect only once the targets are discarded, which happens when
        /// OptimizeForManyScreenshots is false.
        /// </summary>
        public int CaptureWidth = 1920;
        public int CaptureHeight = 1080;
        /// <summary>
        /// Key names passed to Input.GetKeyDown and Input.GetKey.
        /// </summary>
        public string ScreenShotKey = "p";
        public string VideoShotKey = "v";
        /// <summary>
        /// When true, the render texture and Texture2D are kept between captures. When false, they
        /// are dropped after each capture and created again for the next one.
        /// </summary>
        public bool OptimizeForManyScreenshots = true;

        public enum Format
        {
            RAW,
            JPG,
            PNG,
            PPM
        };

        public Format ImageFormat = Format.PPM;
        public GameObject HideGameObject; //Game object to disable when taking screen shots
        /// <summary>
        /// Set only when this recorder deactivated HideGameObject itself, so an object that was
        /// already inactive is not switched on afterwards.
        /// </summary>
        private bool _isReenablingHiddenObjectRequired;

        [SerializeField]
        private bool _enableLogging = true;

        public string SaveDirectory; /* Directory to put screenshots. */

        private string _filename;
        private Rect _rect;
        private RenderTexture _renderTexture;
        private Texture2D _screenShot;
        /// <summary>
        /// A pending request that stays set until the next Update consumes it.
        /// </summary>
        private bool _captureScreenshot;
        private bool _captureVideo;
        /// <summary>
        /// Makes the background threads write one file at a time.
        /// </summary>
        private readonly object _fileWriteLock = new object();

        private bool _doAutoScreenshots;

        /// <summary>
        /// Gates only the captures triggered by attachment and step events; the keys and direct
        /// CaptureScreenshot calls ignore it.
        /// </summary>
        public bool DoAutoScreenshots
        {
            get => _doAutoScreenshots;
            set => _doAutoScreenshots = value;
        }

        void Start()
        {
            // The camera is looked up once here, and Update always renders with this cached
            // camera.
            _mainCam = Camera.main;

            // Subscription to the capture events is deferred until AttachmentManager has
            // initialized.
            AttachmentManager.Initialized += SubscribeToEvents;
        }

        private void SubscribeToEvents(object sender, AttachmentManager attachmentManager)
        {
            // The handler removes itself first, so a repeated Initialized event cannot attach the
            // capture handlers twice.
            AttachmentManager.Initialized -= SubscribeToEvents;

            AttachmentManager.AnyPartAttached += CaptureAttachedAssemblyPart;
            ModularSystemManager.OnAnyStepConfirmed += CaptureConfirmedModularStep;
        }

        private void OnDestroy()
        {
            // All three handlers are removed, because the component may be destroyed before or
            // after Initialized fired.
            AttachmentManager.Initialized -= SubscribeToEvents;
            AttachmentManager.AnyPartAttached -= CaptureAttachedAssemblyPart;
            ModularSystemManager.OnAnyStepConfirmed -= CaptureConfirmedModularStep;
        }

        private void CaptureAttachedAssemblyPart(AttachmentManager attachmentManager, Attachable attachable)
        {
            CaptureScreenOfAssemblyData(attachmentManager.AssemblyConfigInfo, attachable);
        }

        private void CaptureConfirmedModularStep(AssemblyConfigInfo assemblyConfigInfo, Step step)
        {
            // A step is captured under its managing attachable, with its sub index added to the
            // log.
            CaptureScreenOfAssemblyData(assemblyConfigInfo, step.ManagingAttachable, step.SubIndex);
        }
        
        private void CaptureScreenOfAssemblyData(AssemblyConfigInfo assemblyConfigInfo, Attachable attachable, int? modularStepIndex = null)
        {
            if (!_doAutoScreenshots)
            {
                return;
            }

            // FileNameHelper returns a full path in a per-model folder, prefixed with the count of
            // existing files of this format plus one. Example: with two PNGs already present,
            // index 4 and name "Bolt M8", it produces ".../03_05_Bolt_HH_mm_ss.png".
            string fileName = FileNameHelper.GenerateUniqueScreenshotName(modelName: assemblyConfigInfo.FileName,
                objectName: attachable.gameObject.name,
                objectIndex: attachable.Index,
                screenshotFormat: ImageFormat); 
            
            // This only queues the capture. The file is written in a later frame, so the log line
            // below comes before the write.
            CaptureScreenshot(fileName);
            
            // Example of the logged id: attachable 3 on step 2 gives '#3.2'; without a step it
            // gives '#3.'.
            Debug.Log($"[ScreenshotRecorder] Taking Capture of the {(modularStepIndex != null ? "Confirmation of Modular Step" : "Assembly of Attachable")} " +
                      $"'#{attachable.Index}.{(modularStepIndex != null ? "" + modularStepIndex : "")}' for the Training \"{assemblyConfigInfo.FileName}\":\n" +
                      $"{fileName}");
        }

        /// <summary>
        /// Sets only the flag and reuses whatever _filename was set last. If no name has ever been
        /// set, the capture is rendered but no file is written.
        /// </summary>
        public void CaptureScreenshot() => _captureScreenshot = true;

        public void CaptureScreenshot(string fileName)
        {
            _filename = fileName;
            CaptureScreenshot();
        }

        void Update()
        {
            // The |= keeps an earlier request alive until it is handled. The video key is
            // reassigned every frame, so it triggers a capture only while held.
            _captureScreenshot |= Input.GetKeyDown(ScreenShotKey);
            _captureVideo = Input.GetKey(VideoShotKey);

            if (_captureScreenshot || _captureVideo)
            {
                _captureScreenshot = false;

                // Hidden before rendering, so the object does not appear in the image.
                if (HideGameObject != null && HideGameObject.activeInHierarchy)
                {
                    HideGameObject.SetActive(false);
                    _isReenablingHiddenObjectRequired = true;
                }

                if (_renderTexture == null)
                {
                    _rect = new Rect(0, 0, CaptureWidth, CaptureHeight);
                    // Uses a 24-bit depth buffer. The Texture2D is RGB24 with no mipmaps, 3 bytes
                    // per pixel, which the stride in FlipRows depends on.
                    _renderTexture = new RenderTexture(CaptureWidth, CaptureHeight, 24);
                    _screenShot =
                        new Texture2D(CaptureWidth, CaptureHeight, TextureFormat.RGB24,
                            false);
                }

                // The camera renders into the texture, and that texture is made active because
                // ReadPixels copies from the active render texture. Both are then reset so the
                // camera draws to the screen again.
                _mainCam.targetTexture = _renderTexture;
                _mainCam.Render();
                RenderTexture.active = _renderTexture;
                _screenShot.ReadPixels(_rect, 0, 0);
                _mainCam.targetTexture = null;
                RenderTexture.active = null;

                byte[] fileHeader = null;
                if (ImageFormat == Format.PPM)
                {
                    // Binary PPM header: width, height, max value 255. For 1920×1080 it is
                    // "P6\n1920 1080\n255\n", followed by 1920*1080*3 = 6,220,800 RGB24 bytes, top row
                    // first. RAW writes the texture bytes in their stored row order with no header.
                    string headerStr = string.Format("P6\n{0} {1}\n255\n", _rect.width, _rect.height);
                    fileHeader = Encoding.ASCII.GetBytes(headerStr);
                }

                // JPG and PNG are encoded by Unity, PPM gets its rows reversed, and RAW takes the
                // texture bytes unchanged.
                byte[] fileData = ImageFormat switch
                {
                    Format.JPG => _screenShot.EncodeToJPG(),
                    Format.PNG => _screenShot.EncodeToPNG(),
                    Format.PPM => FlipRows(_screenShot.GetRawTextureData(), _screenShot.width, _screenShot.height),
                    _ => _screenShot.GetRawTextureData()
                };

                // The worker writes under the name set when the capture was taken. If the name is
                // empty, nothing is written. Writes run one at a time, so captures of one name in
                // consecutive frames replace the file in turn.
                string filename = _filename;
                // A new thread per capture. It uses the locals captured here, so later captures
                // cannot alter the name or bytes of this write.
                new Thread(delegate ()
                {
                    if (string.IsNullOrEmpty(filename))
                    {
                        return;
                    }

                    lock (_fileWriteLock)
                    {
                        FileStream file = File.Create(filename);

                        if (fileHeader != null)
                        {
                            file.Write(fileHeader, 0, fileHeader.Length);
                        }

                        file.Write(fileData, 0, fileData.Length);
                        file.Close();
                    }

                    if (_enableLogging)
                    {
                        Debug.Log($"Wrote screenshot {filename} of size {fileData.Length}");
                    }
                }).Start();

                // Re-enabled in the same frame right after the render, so the object is missing
                // only from the captured image.
                if (HideGameObject != null && _isReenablingHiddenObjectRequired)
                {
                    HideGameObject.SetActive(true);
                    _isReenablingHiddenObjectRequired = false;
                }

                // Without the optimization the render texture is released, and the next capture
                // builds both targets again at the current CaptureWidth and CaptureHeight.
                if (!OptimizeForManyScreenshots)
                {
                    Destroy(_renderTexture);
                    _renderTexture = null;
                    _screenShot = null;
                }
            }
        }

        private Camera _mainCam;

        /// <summary>
        /// Reverses the row order of a 3-byte-per-pixel buffer. Example for 1920×1080: the stride
        /// is 5760, so row 0 is copied to offset 1079×5760 = 6,214,400 and the last row to offset
        /// 0.
        /// </summary>
        private static byte[] FlipRows(byte[] data, int width, int height)
        {
            int stride = width * 3;
            byte[] flipped = new byte[data.Length];
            for (int y = 0; y < height; y++)
            {
                Buffer.BlockCopy(data, y * stride, flipped, (height - 1 - y) * stride, stride);
            }
            return flipped;
        }
    }
}
