using System.IO;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;

using Image = System.Drawing.Image;
using ImageFormat = System.Drawing.Imaging.ImageFormat;

namespace UtilityBox
{
    /// <summary>
    /// Texture load, save, sprite and thumbnail helpers. Loaded textures are new Unity objects that
    /// the caller must Destroy when finished.
    /// </summary>
    public static class TextureUtil
    {
        #region LOAD TEXTURE
        /// <summary>
        /// Loads texture from file path or web url
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="onResult"></param>
        public static async void LoadTextureAsync(string filePath, Action<Texture2D, string> onResult = null)
        {
            // Being async void, this cannot be awaited, and its exceptions do not reach the
            // caller. On failure, onResult gets a null texture together with the error message.
            var loadedTextureResult = await LoadTextureAsyncTask(filePath);
            onResult?.Invoke(loadedTextureResult.Texture2DData, loadedTextureResult.StatusMessage);
        }

        /// <summary>
        /// Loads texture from file path or web url through async task
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="debugLog"></param>
        /// <returns></returns>
        public static async Task<(Texture2D Texture2DData, string StatusMessage)> LoadTextureAsyncTask(string uri, bool debugLog = false)
        {
            // nonReadable keeps the pixels off the CPU side. Textures from here cannot be read
            // back or passed through EncodeToPNG. The request is disposed on return, but the
            // texture survives it.
            using (UnityWebRequest webRequest = UnityWebRequestTexture.GetTexture(uri, nonReadable: true))
            {
                // Request and wait for the desired page.
                await webRequest.SendWebRequest();

                (Texture2D Texture2DData, string StatusMessage) result = (null, null);

                // Any result other than Success, whether connection, protocol or data processing,
                // leaves the texture null.
                if (webRequest.result != UnityWebRequest.Result.Success)
                {
                    string statusMsg = $"Texture loading failed, Error: {webRequest.error}, Location: {uri}";
                    result.StatusMessage = statusMsg;
                }
                else
                {
                    result.Texture2DData = DownloadHandlerTexture.GetContent(webRequest);
                    string statusMsg = $"Successfuly loaded texture at location: {uri}";
                    result.StatusMessage = statusMsg;
                }

                if (debugLog)
                {
                    Debug.Log(result.StatusMessage);
                }

                return result;
            }
        }



        /// <summary>
        /// Loads textures from file path or web url through async task
        /// </summary>
        /// <param name="uriArray"></param>
        /// <returns></returns>
        public static async Task<(Texture2D Texture2DData, string StatusMessage)[]> LoadTexturesAsyncTask(IEnumerable<string> uriArray)
        {
            List<(Texture2D Texture2DData, string StatusMessage)> results = new List<(Texture2D Texture2DData, string StatusMessage)>();
            // Each load is awaited before the next one starts, so the total time is the sum of all
            // loads. Results keep input order, and failures stay in as null-texture entries.
            foreach (var uri in uriArray)
            {
                var loadedTextureResult = await LoadTextureAsyncTask(uri);
                results.Add(loadedTextureResult);
            }

            return results.ToArray();
        }
        #endregion


        #region SAVE TEXTURE


        /// <summary>
        /// Save the input texture to the output file path
        /// </summary>
        /// <param name="texture"></param>
        /// <param name="filePath"></param>
        public static async Task SaveTextureAsPngAsync(Texture2D texture, string filePath)
        {
            // Encode texture into PNG
            FileIOUtil.GetFilePathDirectory(filePath, true);
            // EncodeToPNG needs a readable texture and must run on the main thread.
            byte[] bytes = texture.EncodeToPNG();

            await AsyncFileIOUtil.WriteAllBytesAsync(filePath, bytes);
        }
        #endregion



        /// <summary>
        /// Get sprite from the input texture2D
        /// </summary>
        /// <param name="texture2D"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public static Sprite GetSpriteFromTexture(Texture2D texture2D, Vector2? size = null)
        {
            // The default size is the whole texture. The rect starts at the bottom-left corner, so
            // a smaller size crops that corner: a 512x256 texture with size (128,128) gives its
            // lower-left 128x128 area. A size larger than the texture makes Sprite.Create fail.
            size ??= new Vector2(texture2D.width, texture2D.height);
            Rect rect = new Rect(Vector2.zero, (Vector2)size);
            Vector2 pivot = new Vector2(0.5f, 0.5f);
            return Sprite.Create(texture2D, rect, pivot);
        }




        #region THUMBNAIL GENERATION

        /// <summary>
        /// Generates a thumbnail from given image
        /// </summary>
        /// <param name="originalImage"></param>
        /// <param name="thumbWidth"></param>
        /// <param name="thumbHeight"></param>
        /// <param name="thumbSavePath"></param>
        public static void GenerateThumbnail(string originalImage, int thumbWidth, int thumbHeight, string thumbSavePath)
        {
            // Source - http://www.codeproject.com/Articles/41677/A-Simple-Image-Thumbnail-Generator-C-Sharp-NET

            int HT = thumbHeight, WD = thumbWidth;

            // The image is scaled to exactly WD x HT with no aspect correction, so 800x600 at
            // 100x100 is squashed. The source file stays locked until it is disposed, and an
            // exception skips both Dispose calls.
            Image imgToResize = Image.FromFile(originalImage);
            // The API requires an abort callback. This one never aborts.
            Image.GetThumbnailImageAbort myCallback = new Image.GetThumbnailImageAbort(DummyThumbnailCallback);
            Image imgThumb = imgToResize.GetThumbnailImage(WD, HT, myCallback, IntPtr.Zero);

            imgThumb.Save(thumbSavePath, ImageFormat.Png);

            imgThumb.Dispose();
            imgToResize.Dispose();
        }
        /// <summary>
        /// Thumbnail dummy callback. Just in case if function is called with a callback parameter
        /// </summary>
        /// <returns></returns>
        public static bool DummyThumbnailCallback()
        {
            return false;
        }


        /// <summary>
        /// Generates a thumbnail from given image asynchronously
        /// </summary>
        /// <param name="originalImage"></param>
        /// <param name="thumbWidth"></param>
        /// <param name="thumbHeight"></param>
        /// <param name="thumbSavePath"></param>
        public static async UniTask GenerateThumbnailAsync(string originalImage, int thumbWidth, int thumbHeight, string thumbSavePath)
        {
            // The file decode and encode happen off the main thread. This is possible only because
            // GenerateThumbnail uses System.Drawing and no Unity API.
            await UniTask.SwitchToThreadPool();

            GenerateThumbnail(originalImage, thumbWidth, thumbHeight, thumbSavePath);

            // The code returns to the main thread so that code after the await can touch Unity
            // objects.
            await UniTask.SwitchToMainThread();

        }

        #endregion
    }
}
