using TMPro;
using UnityEngine;
using UtilityBox;

/// <summary>
/// Attach to text label, that have TMPro and are using mipmapping (eg. in world space).
/// Helper to move a backgroud plane behind a specific TMPro label. Sometimes the label
/// is moved a little bit forward to increase the readibility (eg. shadows flickering). But
/// this operation causes that the mipmapping is making the label thicker than wanted.
/// TMPro is mostly used in world space.
/// </summary>
public class TMProTextBackgroudQuad : MonoBehaviour
{
    /// <summary>
    /// Builds a quad sized to the text bounds plus padding, and keeps it centred on the parent's
    /// origin behind the label.
    /// </summary>
    [SerializeField]
    private TextMeshPro _sourceText;
    [SerializeField]
    private Material _backgroundPlaneMatrial;
    private MeshRenderer _meshRenderer;
    private MeshFilter _meshFilter;
    private Mesh _mesh;
    /// <summary>
    /// The serialized size is overwritten on every UpdateBackgroundPlane, so the Inspector values
    /// only matter before the first update.
    /// </summary>
    [SerializeField]
    private float _width = 4.0f;
    [SerializeField]
    private float _height = 1.0f;
    [SerializeField]
    Vector2 _padding = Vector2.zero;
    public Material BackgroundPlaneMatrial
    {
        get => _backgroundPlaneMatrial;
        set => _backgroundPlaneMatrial = value;
    }

    void OnEnable()
    {
        // The renderer, filter and mesh are each created only once. Later OnEnable calls reuse
        // them.
        if (_meshRenderer == null)
        {
            _meshRenderer = gameObject.AddComponent<MeshRenderer>();
            // The material is applied only when the renderer is created. Changing
            // BackgroundPlaneMatrial afterwards does not reach an existing renderer.
            _meshRenderer.sharedMaterial = _backgroundPlaneMatrial;
        }

        _meshRenderer.enabled = true;

        if (_meshFilter == null)
        {
            _meshFilter = gameObject.AddComponent<MeshFilter>();
        }

        if (_mesh == null)
        {
            _mesh = new Mesh();
        }

        UpdateBackgroundPlane();
    }

    public void UpdateBackgroundPlane()
    {
        // Forces TMPro to rebuild now, so the bounds match the current text rather than last
        // frame's.
        _sourceText.ForceMeshUpdate();

        _width = MeshUtil.Width(_sourceText.bounds) + _padding.x;
        _height = MeshUtil.Height(_sourceText.bounds) + _padding.y;
        // Example: bounds 3 x 0.5 with padding (0.2, 0.1) give a 3.2 x 0.6 quad at (-1.6, -0.3,
        // 0.1). This centres it and offsets it 0.1 along local z.
        transform.localPosition = new Vector3(-_width * 0.5f, -_height * 0.5f, 0.1f);

        var vertices = new Vector3[4]
        {
            new Vector3(0, 0, 0),
            new Vector3(_width, 0, 0),
            new Vector3(0, _height, 0),
            new Vector3(_width, _height, 0)
        };

        // CCW vertices order because we brutally assume to know how TMPro mesh is ordered.
        var triangles = new int[6]
        {
            0, 2, 1,
            2, 3, 1
        };

        // Vertices must be set before triangles, because Unity rejects indices beyond the current
        // vertex count.
        _mesh.vertices = vertices;
        _mesh.triangles = triangles;

        _meshFilter.mesh = _mesh;
    }

    void OnDisable()
    {
        // OnEnable always runs first and creates the renderer, so it is non-null here.
        _meshRenderer.enabled = false;
    }
}
