/*
 * Swaps between a selected and a deselected visual on one of three target kinds: an Image sprite,
 * a MeshRenderer material or a SpriteRenderer sprite, picked by _currentType. Callers either pass
 * the state in through OnButtonSelected or flip an internally kept state with ForceSelect. Both
 * paths go through ApplyChanges, which only touches the target matching the current type.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ButtonImageChangerGUI : MonoBehaviour
{
    public enum ImageType
    {
        Image,
        MeshRender,
        SpriteRender,
    }

    [SerializeField] private ImageType _currentType = ImageType.Image;
    [SerializeField] private Image _targetImage;
    [SerializeField] private Sprite _selectedImage;
    [SerializeField] private Sprite _deselectedImage;
    [SerializeField] private MeshRenderer _targetMeshRender;
    [SerializeField] private Material _selectedMaterial;
    [SerializeField] private Material _deselectedMaterial;
    [SerializeField] private SpriteRenderer _targetSpriteRender;
    [SerializeField] private Sprite _selectedSpriteRender;
    [SerializeField] private Sprite _deselectedSpriteRender;
    /// <summary>
    /// Starts true, so the first ForceSelect switches to the deselected visual; OnButtonSelected
    /// does not write it, so ForceSelect always flips from the last forced state, not the last
    /// state passed in.
    /// </summary>
    private bool _isSelected = true;

    /// <summary>
    /// The three Show methods report which target kind is active; each one is true for exactly one
    /// ImageType value.
    /// </summary>
    public bool ShowImage()
    {
        return _currentType == ImageType.Image;
    }

    public bool ShowMeshRender()
    {
        return _currentType == ImageType.MeshRender;
    }

    public bool ShowSpriteRender()
    {
        return _currentType == ImageType.SpriteRender;
    }

    public void ForceSelect()
    {
        _isSelected = !_isSelected;
        ApplyChanges(_isSelected);
    }

    public void OnButtonSelected(bool isSelected)
    {
        ApplyChanges(isSelected);
    }

    private void ApplyChanges(bool isSelected)
    {
        // A missing target for the active type makes the call return without change, and the
        // fields for the other types are ignored.
        switch (_currentType)
        {
            case ImageType.Image:
                if (_targetImage == null)
                {
                    return;
                }

                if (isSelected)
                {
                    _targetImage.sprite = _selectedImage;
                }
                else
                {
                    _targetImage.sprite = _deselectedImage;
                }

                break;
            case ImageType.MeshRender:

                if (_targetMeshRender == null)
                {
                    return;
                }

                if (isSelected)
                {
                    _targetMeshRender.material = _selectedMaterial;
                }
                else
                {
                    _targetMeshRender.material = _deselectedMaterial;
                }
                break;
            case ImageType.SpriteRender:

                if (_targetSpriteRender == null)
                {
                    return;
                }

                if (isSelected)
                {
                    _targetSpriteRender.sprite = _selectedSpriteRender;
                }
                else
                {
                    _targetSpriteRender.sprite = _deselectedSpriteRender;
                }
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
