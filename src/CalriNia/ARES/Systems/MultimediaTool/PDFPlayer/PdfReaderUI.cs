/*
 * Shows a PDF document one page at a time, with a layout toggle that switches between the page as
 * rendered and a quarter-turned copy. Init opens the file, checks it, computes two zoom factors
 * from the first page size and picks the starting layout from the page orientation. Each render
 * draws the current page asynchronously into a Texture2D, rotates it when the layout calls for it,
 * and blits it into a RenderTexture shown by the raw image. A version counter drops the results of
 * superseded renders, and a pending counter keeps textures that are still being written from being
 * destroyed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using CalriNia.ARES.GlobalGUI;
using Microsoft.MixedReality.Toolkit.UI;
using Paroxe.PdfRenderer;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CalriNia.ARES.Systems.MultimediaTool.PDFPlayer
{
    public class PdfReaderUI : MultimediaPlayerBasePanelGUI
    {
        [SerializeField] private TMP_Text _titleText = null;
        [SerializeField] private TMP_Text _documentCounterText = null;
        [SerializeField] private RectTransform _viewerPanelObject = null;
        [SerializeField] private RawImage _viewerRawImage = null;
        [SerializeField] private Interactable _pageUP = null;
        [SerializeField] private Interactable _pageDown = null;
        /// <summary>
        /// Toggled between WholePage and ViewerHeight. Together with the orientation, it decides
        /// whether the page texture is quarter-turned and which zoom factor is used.
        /// </summary>
        [SerializeField] private PDFViewer.PageFittingType _currentLayout = PDFViewer.PageFittingType.WholePage;
        private RenderSettings _settings;
        private Texture2D _pdfTexture;
        /// <summary>
        /// Incremented by every RenderPdfFile call. A finished render whose captured value no
        /// longer matches is stale and discards its texture.
        /// </summary>
        private int _renderVersion = 0;
        /// <summary>
        /// Number of renders still waiting on the renderer. It is decremented in a finally block,
        /// so failed renders are counted off too.
        /// </summary>
        private int _pendingRenders = 0;
        private int _currentPageIndex = 0;
        private DocumentOrientation _currnetOrientation = DocumentOrientation.Portrait;
        public PDFViewer.PageFittingType PageFitting
        {
            get => _currentLayout;
            set { _currentLayout = value; }
        }
        
        [SerializeField] private List<Interactable> buttonsListToDisableOnLoadingPage = new List<Interactable>();

        public enum DocumentOrientation
        {
            Portrait,
            Landscape
        }

        private MultimediaItemData Value { get; set; } = null;
        private string PdfFilePath { get; set; } = null;

        private PDFDocument _pdfDocument;
        private RenderTexture _pdfRenderTexture;

        private Vector2 _defaultResolution;
        private Vector2 _currentResolution;
        /// <summary>
        /// Starts at 180 so that the SetRotation call made during Init sets the first displayed
        /// angle to 0.
        /// </summary>
        private float _currentAngle = 180;
        private Texture2D rotatedTexture;
        private Vector3 _currentScale = Vector3.one;

        /// <summary>
        /// Output slot of AdjustZoomToPageFitting, read right after each call.
        /// </summary>
        private float _zoomToGo;
        private float _scaleDefault;
        private float _scaleRotated;

        private DocumentRotation _currentRoation;

        public enum DocumentRotation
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

        public override void Init(MultimediaItemData multimediaItem)
        {
            if (multimediaItem == null)
            {
                Debug.LogError("Multimedia Button Received Data Are Empty Or null");
                return;
            }

            Value = multimediaItem;
            InitItemData();
        }

        /// <summary>
        /// Invalid files and documents without pages log an error and stop here, before any
        /// texture, zoom factor or layout is set up.
        /// </summary>
        private void InitItemData()
        {
            PdfFilePath = Value.URL;
            _titleText.text = Path.GetFileName(PdfFilePath);
            _pdfDocument = new PDFDocument(PdfFilePath);
            if (_pdfDocument.IsValid == false)
            {
                Debug.LogError(string.Format("PDFDocument creation failed with error {0}", PDFLibrary.GetLastError()));
                return;
            }

            //document count pages
            var pageCount = _pdfDocument.GetPageCount();
            if (pageCount < 1)
            {
                Debug.LogError("PDF document has zero pages");
                return;
            }

            _pdfDocument.GetPage(_currentPageIndex);
            _defaultResolution = _pdfDocument.GetPageSize(_currentPageIndex);
            // Both scales are taken from the first page only. For example, with an 800x600 viewer
            // and a 612x792 page, the WholePage fit gives min(800/612, 600/794), about 0.756. The
            // ViewerHeight fit of the swapped 792x612 size gives 600/612, about 0.980.
            AdjustZoomToPageFitting(PDFViewer.PageFittingType.WholePage, _defaultResolution);
            Vector2 rotatedResolution = _defaultResolution;
            rotatedResolution.x = _defaultResolution.y;
            rotatedResolution.y = _defaultResolution.x;
            _scaleDefault = _zoomToGo;
            AdjustZoomToPageFitting(PDFViewer.PageFittingType.ViewerHeight, rotatedResolution);
            _scaleRotated = _zoomToGo;
            
            // Placeholder size. CopyTaskAsync releases and resizes this texture before every blit.
            _pdfRenderTexture = new RenderTexture(1, 1, 0);
            _currentResolution = _defaultResolution;
            // The layout chosen here is the opposite of the one wanted, because
            // OnChangeLayoutClicked flips it at once. A portrait page ends on ViewerHeight and a
            // landscape page on WholePage, which are the two combinations that need no texture
            // rotation.
            if (_currentResolution.x > _currentResolution.y)
            {
                _currnetOrientation = DocumentOrientation.Landscape;
                _currentLayout = PDFViewer.PageFittingType.ViewerHeight;
            }
            else
            {
                _currnetOrientation = DocumentOrientation.Portrait;
                _currentLayout = PDFViewer.PageFittingType.WholePage;
            }

            OnChangeLayoutClicked();

            SetPageButtons();
            UpdateTextCounter();
        }
        /// <summary>
        /// Reapplies the stored layout, angle and scale, and re-renders the current page. Unlike
        /// OnChangeLayoutClicked, it neither flips the layout nor steps the angle.
        /// </summary>
        private void InitUIData()
        {
            ChangeResolutionAndScale();
            RenderPdfFile();

            Vector3 tmpRot = _viewerPanelObject.transform.eulerAngles;
            tmpRot.z = _currentAngle;
            _viewerPanelObject.transform.eulerAngles = tmpRot;
            _viewerPanelObject.transform.localScale = _currentScale;
            
            SetPageButtons();
            UpdateTextCounter();
        }
        private void RenderPdfFile()
        {
            var page = _pdfDocument.GetPage(_currentPageIndex);
            // The old texture is destroyed only when no render is in flight, since a pending
            // render may still be writing into it. A stale render destroys its own texture when it
            // finishes.
            if (_pdfTexture != null && _pendingRenders == 0)
                Destroy(_pdfTexture);

            // Sized to the unrotated page and truncated to whole pixels. RotateTexture depends on
            // exactly this size.
            _pdfTexture = new Texture2D((int)_defaultResolution.x, (int)_defaultResolution.y, TextureFormat.RGBA32, false);
            EnableButtonsOnLoadingPage(false);
            _renderVersion++;
            _pendingRenders++;
            // The returned task is not awaited, so RenderPdfFile returns before the page is drawn
            // and several renders can overlap.
            CopyTaskAsync(page, _pdfTexture);
        }

        private async Task CopyTaskAsync(PDFPage page, Texture2D pdfTexture)
        {
            // The value captured here is the one RenderPdfFile just incremented, because an async
            // method runs synchronously up to its first await.
            int version = _renderVersion;
            _viewerPanelObject.gameObject.SetActive(false);

            try
            {
                await _pdfDocument.Renderer.RenderPageToExistingTextureCallAsync(page, pdfTexture);
            }
            finally
            {
                _pendingRenders--;
            }
            // A newer render has started, so this result is dropped. The panel stays hidden and
            // the buttons stay disabled until the newest render completes.
            if (version != _renderVersion)
            {
                Destroy(pdfTexture);
                return;
            }
            // Reaching this point means no newer render replaced the field, so _pdfTexture is the
            // texture just drawn and may be swapped for a rotated copy.
            ApplyTextureRotation();
            // The render texture is released before its size changes. It is then resized to the
            // current resolution, which is the swapped page size when the texture was rotated, so
            // the blit does not stretch the page.
            _pdfRenderTexture.Release();
            _pdfRenderTexture.width = (int)_currentResolution.x;
            _pdfRenderTexture.height = (int)_currentResolution.y;
            _pdfRenderTexture.wrapMode = TextureWrapMode.Mirror;
            _pdfRenderTexture.filterMode = FilterMode.Point;
            _pdfRenderTexture.mipMapBias = -0.5f;
            Graphics.Blit(_pdfTexture, _pdfRenderTexture);

            _pdfRenderTexture.Create();
            _viewerRawImage.texture = _pdfRenderTexture;
            // The raw image takes the render texture's pixel size. Fitting to the viewer comes
            // from the panel scale set from ChangeResolutionAndScale.
            _viewerRawImage.SetNativeSize();

            _viewerPanelObject.gameObject.SetActive(true);
            EnableButtonsOnLoadingPage(true);
        }
        /// <summary>
        /// Stores in _zoomToGo the zoom that fits the reference size into the viewer rect, using
        /// the rect's size at the time of the call. WholePage takes the smaller of the width and
        /// height ratios so that both dimensions fit.
        /// </summary>
        private void AdjustZoomToPageFitting(PDFViewer.PageFittingType pageFitting, Vector2 referencePageSize)
        {
            switch (pageFitting)
            {
                case PDFViewer.PageFittingType.ViewerWidth:
                    {
                        float pageWidth = referencePageSize.x;
                        float viewWidth = _viewerPanelObject.rect.size.x;
                        _zoomToGo = viewWidth / pageWidth;
                        break;
                    }
                case PDFViewer.PageFittingType.ViewerHeight:
                    {
                        float pageHeight = referencePageSize.y;
                        float viewHeight = _viewerPanelObject.rect.size.y;
                        _zoomToGo = viewHeight / pageHeight;
                        break;
                    }
                case PDFViewer.PageFittingType.WholePage:
                    {
                        float pageWidth = referencePageSize.x;
                        // Two units are added to the page height, so a WholePage fit leaves a
                        // small vertical margin.
                        float pageHeight = referencePageSize.y + 2f;
                        float viewWidth = _viewerPanelObject.rect.size.x;
                        float viewHeight = _viewerPanelObject.rect.size.y;
                        _zoomToGo = Mathf.Min(viewWidth / pageWidth, viewHeight / pageHeight);
                        break;
                    }
            }
        }
        /// <summary>
        /// Notifies the item's button when it has one, then hides the panel without destroying it.
        /// </summary>
        public void OnCloseClicked()
        {
            if (Value.ButtonReference != null)
                Value.ButtonReference.OnCloseButtonClicked();
            CloseMediaPlayer(false);
        }
        private void CloseMediaPlayer(bool isDelete)
        {
            if (isDelete)
            {
                Destroy(this.gameObject);
            }
            else
            {
                ShowPanel(false);
            }
        }
        /// <summary>
        /// Showing also calls InitUIData, so every reopen re-renders the current page.
        /// </summary>
        public void ShowPanel(bool isShow)
        {
            gameObject.SetActive(isShow);
            if (isShow)
            {
                InitUIData();
            }
        }


        public void OnBackToStartClicked()
        {
            _currentPageIndex = 0;
            // These button states are set again by SetPageButtons once the render finishes and the
            // loading buttons are re-enabled.
            _pageUP.IsEnabled = false;
            _pageDown.IsEnabled = true;
            RenderPdfFile();
            UpdateTextCounter();
        }

        public void OnBackToEndClicked()
        {
            _currentPageIndex = _pdfDocument.GetPageCount() - 1;
            _pageUP.IsEnabled = true;
            _pageDown.IsEnabled = false;
            RenderPdfFile();
            UpdateTextCounter();
        }
        
        public void OnNextPageClicked()
        {
            var pageCount = _pdfDocument.GetPageCount();
            // Wraps around: with 5 pages, index 4 goes back to 0.
            _currentPageIndex = (_currentPageIndex + 1) % pageCount;
            
            RenderPdfFile();
            UpdateTextCounter();
        }
        
        public void OnPreviousPageClicked()
        {
            var pageCount = _pdfDocument.GetPageCount();
            // The lower bound keeps the first page at index 0, and there is no wrap to the last
            // page.
            _currentPageIndex = Mathf.Clamp(_currentPageIndex -= 1, 0, pageCount);
            
            RenderPdfFile();
            UpdateTextCounter();
        }
        private void EnableButtonsOnLoadingPage(bool isEnabled)
        {
            foreach (var button in buttonsListToDisableOnLoadingPage)
            {
                button.IsEnabled = isEnabled;
            }

            if (isEnabled)
            {
                SetPageButtons();
            }
        }

        /// <summary>
        /// The last-page test comes first, so a one-page document enables only _pageUP. On any page
        /// between the first and the last, both buttons are enabled.
        /// </summary>
        private void SetPageButtons()
        {
            var pageCount = _pdfDocument.GetPageCount();
            if (_currentPageIndex >= pageCount-1)
            {
                _pageUP.IsEnabled = true;
                _pageDown.IsEnabled = false;
                return;
            }
            else if (_currentPageIndex == 0)
            {
                _pageUP.IsEnabled = false;
                _pageDown.IsEnabled = true;
                return;
            }

            _pageUP.IsEnabled = true;
            _pageDown.IsEnabled = true;
        }

        public void OnChangeLayoutClicked()
        {
            // Flips the layout, then recomputes size and scale, re-renders, and steps the panel
            // angle.
            _currentLayout = (_currentLayout == PDFViewer.PageFittingType.WholePage) ? PDFViewer.PageFittingType.ViewerHeight : PDFViewer.PageFittingType.WholePage;
            ChangeResolutionAndScale();
            RenderPdfFile();

            SetRotation();
            Vector3 rotVec = _viewerPanelObject.transform.eulerAngles;
            rotVec.z = _currentAngle;
            _viewerPanelObject.transform.eulerAngles = rotVec;
            _viewerPanelObject.transform.localScale = _currentScale;
        }
        /// <summary>
        /// Cycles through the exact values 180, 0, 360, -180 and back to 180, and any other value
        /// resets to 0. Because 0 and 360 give the same pose, as do -180 and 180, the panel turns
        /// half a revolution on every second toggle.
        /// </summary>
        private void SetRotation()
        {
            switch (_currentAngle)
            {
                case +180:
                    _currentAngle = 0;
                    break;
                case +360:
                    _currentAngle = -180;
                    break;
                case -180:
                    _currentAngle = 180;
                    break;
                case 0:
                    _currentAngle = 360;
                    break;
                default:
                    _currentAngle = 0;
                    break;
            }
        }
        /// <summary>
        /// Portrait with ViewerHeight and landscape with WholePage keep the page size and use
        /// _scaleDefault. The other two combinations swap width and height and use _scaleRotated,
        /// which matches the cases where ApplyTextureRotation turns the texture. For example, a
        /// 612x792 portrait page on WholePage becomes 792x612.
        /// </summary>
        private void ChangeResolutionAndScale()
        {
            switch (_currnetOrientation)
            {
                case DocumentOrientation.Portrait:
                    if(_currentLayout == PDFViewer.PageFittingType.ViewerHeight)
                    {
                        _currentResolution = _defaultResolution;
                        _currentScale = new Vector3(_scaleDefault, _scaleDefault, 1);
                    }
                    else
                    {
                        _currentResolution.x = _defaultResolution.y;
                        _currentResolution.y = _defaultResolution.x;
                        _currentScale = new Vector3(_scaleRotated, _scaleRotated, 1);
                    }
                    break;
                case DocumentOrientation.Landscape:
                    if (_currentLayout == PDFViewer.PageFittingType.ViewerHeight)
                    {
                        _currentResolution.x = _defaultResolution.y;
                        _currentResolution.y = _defaultResolution.x;
                        _currentScale = new Vector3(_scaleRotated, _scaleRotated, 1);
                    }
                    else
                    {
                        _currentResolution = _defaultResolution;
                        _currentScale = new Vector3(_scaleDefault, _scaleDefault, 1);
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void ApplyTextureRotation()
        {
            //no rotation needed
            if (((_currnetOrientation == DocumentOrientation.Portrait) && (_currentLayout == PDFViewer.PageFittingType.ViewerHeight)) ||
                (_currnetOrientation == DocumentOrientation.Landscape) && (_currentLayout == PDFViewer.PageFittingType.WholePage))
            {
                return;
            }

            // When rotation is needed, _pdfTexture is replaced by a copy of the quarter-turned
            // texture. CopyTexture needs equal size and format, which holds because both textures
            // are created with the rotated dimensions and RGBA32.
            RotateTexture(_pdfTexture);

            if(_pdfTexture != null)
                Destroy(_pdfTexture);
            _pdfTexture = new Texture2D(rotatedTexture.width, rotatedTexture.height, TextureFormat.RGBA32, false);
            Graphics.CopyTexture(rotatedTexture, _pdfTexture);
        }
        /// <summary>
        /// Writes a quarter-turned copy of the input into rotatedTexture, destroying the previous
        /// one. The input must have the page size held in _defaultResolution, which the texture
        /// created in RenderPdfFile has.
        /// </summary>
        private void RotateTexture(Texture2D textureToRotate)
        {
            if (rotatedTexture != null)
                Destroy(rotatedTexture);

            Color32[] original = textureToRotate.GetPixels32();
            Color32[] rotated = new Color32[original.Length];
            int w = (int)_defaultResolution.x;
            int h = (int)_defaultResolution.y;

            for (int j = 0; j < h; ++j)
            {
                for (int i = 0; i < w; ++i)
                {
                    // The source index reads the original from its last pixel backwards, and the
                    // target fills an h-wide, w-tall grid. Output row i, column h-1-j therefore
                    // gets original row h-1-j, column w-1-i. With Unity's bottom-up rows, a 2x1
                    // row A,B becomes a 1x2 column with A on top and B at the bottom.
                    int iRotated = (i + 1) * h - j - 1;
                    int iOriginal = original.Length - 1 - (j * w + i);
                    rotated[iRotated] = original[iOriginal];
                }
            }
            rotatedTexture = new Texture2D(h, w, TextureFormat.RGBA32, false);
            rotatedTexture.SetPixels32(rotated);
            rotatedTexture.Apply();
        }

        /// <summary>
        /// Shows the page as a one-based count, such as 3/10 for index 2 of ten pages.
        /// </summary>
        private void UpdateTextCounter()
        {
            if(_documentCounterText != null)
                _documentCounterText.text = (_currentPageIndex +1).ToString() + "/" + _pdfDocument.GetPageCount().ToString();
        }
        /// <summary>
        /// Nothing is raised when no handler is attached.
        /// </summary>
        public void UpdatePosition()
        {
            PositionMoved?.Invoke(Value);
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
    }
}
