using UnityEngine;
using RingBuffer;

/// <summary>
/// Of a Texture2D object is altered through materials or the displayed result needs to be stored the best way
/// is to not write onto a Texture2D directly but use a RenderTexture for intermediate computation, read that
/// and store to a Texture2D object.
/// 
/// There is more background to this issue in general. Back then this approach was helpful to store
/// a clean texture from an augmentation camera of the current externalcam observation camera
/// configuration. This helped to remove artifacts coming from AR QR-Tag Tracking view on preview camera
/// </summary>
public class FrameBuffer_XRView : MonoBehaviour
{
    public RenderTexture ContentRenderTexture = null;
    public RenderTexture Buffered_ContentRenderTexture = null;

    private RingBuffer<Texture2D> frameBuffer;

    /// <summary>
    /// Sets the delay: output starts only once this many frames are buffered.
    /// </summary>
    public int BufferSize;

    private Texture2D bufferedTexture = null;

    // Start is called before the first frame update
    void Start()
    {
        frameBuffer = new RingBuffer<Texture2D>(BufferSize, true);
    }

    // Update is called once per frame
    void Update()
    {
        RenderTextureToNewTexture2D();

        // The buffer is read only when it holds exactly BufferSize frames.
        if (frameBuffer.Count == BufferSize)
        {
            ReadFrameBufferToRenderTexture();
        }
    }

    /// <summary>
    /// Reads pixel values from render texture into new Texture2D and saves it in a ringbuffer
    /// </summary>
    public void RenderTextureToNewTexture2D()
    {
        RenderTexture currentActiveRT = RenderTexture.active;
        // ReadPixels reads from the active render texture, so it is swapped in here and restored
        // afterwards.
        RenderTexture.active = ContentRenderTexture;

        // A new texture is allocated every frame. Each one must later be destroyed, or memory
        // grows.
        Texture2D imageOverview = new Texture2D(ContentRenderTexture.width, ContentRenderTexture.height, TextureFormat.ARGB32, false);
        imageOverview.ReadPixels(new Rect(0, 0, ContentRenderTexture.width, ContentRenderTexture.height), 0, 0);
        // Apply uploads the pixels to the GPU, which Blit needs.
        imageOverview.Apply();

        frameBuffer.Add(imageOverview);

        RenderTexture.active = currentActiveRT;

    }

    /// <summary>
    /// Copy first Texture2D from ringbuffer into another RenderTexture
    /// </summary>
    private void ReadFrameBufferToRenderTexture()
    {
        bufferedTexture = frameBuffer.Get();

        Graphics.Blit(bufferedTexture, Buffered_ContentRenderTexture);

        // The texture is destroyed right after copying, because the blit target keeps the pixels.
        Destroy(bufferedTexture);
    }

    
}
