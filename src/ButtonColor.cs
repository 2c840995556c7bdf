/*
 * Applies a serialized color to the sprite renderer of the child "IconAndText/SpriteIcon" and
 * shows or hides the highlight child "IconAndText/SpriteIcon-Highlight" on request. Both children
 * are found by path once and then cached; Start and OnValidate both recolor, so the color shows in
 * the editor as well as at runtime.
 */
using UnityEngine;

public class ButtonColor : MonoBehaviour
{
    [SerializeField] private Color _buttonColor = Color.white;
    private Material _buttonMaterial;
    private Transform buttonNormalObject;
    private Transform buttonHighlightObject;

    public Color ButtonColorData { get => _buttonColor; set => _buttonColor = value; }


    // Start is called before the first frame update
    void Start()
    {
        Initialize();
    }
    /// <summary>
    /// Runs in the editor whenever a serialized value changes, so the color shows without entering
    /// play mode.
    /// </summary>
    private void OnValidate()
    {
        GetNormalBtnRenderer();
        buttonNormalObject.GetComponent<SpriteRenderer>().color = _buttonColor;
    }

    private void Initialize()
    {
        GetNormalBtnRenderer();
        GetHighlightBtnRenderer();
        buttonNormalObject.GetComponent<SpriteRenderer>().color = _buttonColor;
    }

    private void GetHighlightBtnRenderer()
    {
        if (buttonHighlightObject == null)
        {
            buttonHighlightObject = transform.Find("IconAndText/SpriteIcon-Highlight");
        }
    }

    private void GetNormalBtnRenderer()
    {
        if (buttonNormalObject == null)
        {
            buttonNormalObject = transform.Find("IconAndText/SpriteIcon");
        }
    }

    public void SetHighlight(bool enableHighlight = true)
    {
        GetHighlightBtnRenderer();
        buttonHighlightObject.gameObject.SetActive(enableHighlight);
    }
}
