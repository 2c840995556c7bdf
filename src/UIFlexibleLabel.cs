/*
 * Keeps a background Image sized to a TextMeshPro label: every frame, in edit mode as well as play
 * mode, the image takes the text's rendered bounds plus padding, and the text rect's width is
 * pinned to a fixed maximum. It also fades the text and background alpha together, and can restore
 * the text color recorded in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[ExecuteInEditMode]
public class UIFlexibleLabel : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _labelText;

    private Image _bgImage;

    private ContentSizeFitter _contentSizeFitter;

    [SerializeField] private Vector2 _bgImagePadding = new Vector2(25, 25);

    [SerializeField] private float _maxLabelWith = 450f;

    /// <summary>
    /// Nullable so that Awake records the label's starting color only once; ResetLabelTextColor
    /// reads it back and needs Awake to have run first.
    /// </summary>
    private Color? _initialLabelTextColor;



    public TextMeshProUGUI LabelText {get{return _labelText;}}

    void Awake()
    {
        if (_initialLabelTextColor == null)
        {
            _initialLabelTextColor = _labelText.color;
        }
        if (_bgImage == null)
        {
            _bgImage = GetComponent<Image>();
        }
    }

    void OnEnable()
    {
        ClampRectWidth();
    }

    private void ClampRectWidth()
    {
        _labelText.rectTransform.sizeDelta = new Vector2(_maxLabelWith, _labelText.rectTransform.sizeDelta.y);
    }

    private void Reset()
    {
        GetLabelText();
        GetImage();
        ClampRectWidth();
    }

    private void GetLabelText()
    {
        if (_labelText == null)
        {
            _labelText = GetComponentInChildren<TextMeshProUGUI>(true);
        }
    
    }

    private void GetImage()
    {
        if (_bgImage == null)
        {
            _bgImage = GetComponent<Image>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        GetImage();
        GetLabelText();
        // Example: text bounds of 200 by 40 with the default padding of (25, 25) give a background
        // of 225 by 65.
        Vector2 dynamicImageSize = new Vector2(_labelText.bounds.size.x, _labelText.bounds.size.y);
        _bgImage.rectTransform.sizeDelta = dynamicImageSize + _bgImagePadding;
        ClampRectWidth();
    }

    public void SetColorAlpha(float value)
    {
        _labelText.color = new Color(_labelText.color.r, _labelText.color.g, _labelText.color.b, value);
        if (_bgImage != null)
        {
            _bgImage.color = new Color(_bgImage.color.r, _bgImage.color.g, _bgImage.color.b, value);
        }

    }

    public void ResetLabelTextColor()
    {
        _labelText.color = _initialLabelTextColor.Value;
    }
}
