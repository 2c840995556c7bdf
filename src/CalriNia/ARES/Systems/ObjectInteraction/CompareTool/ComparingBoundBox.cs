/*
 * Unity component for the movable box whose position sets where the two compared models are
 * clipped. UpdateClippingPlane applies an axis configuration: rotation on the clipping transform,
 * scale on the moving transform, and the axis used for movement. Every frame Update keeps the
 * moving transform on that one local axis within -0.5 to 0.5 and, when it moved, sends the axis
 * value through the synchronisation RPC. ForcePosition applies a value received from another user,
 * but only while no local movement was detected. SetRenderersBase, SetRenderersStacked and
 * ClearRenderers register and remove the renderers clipped by the two planes, and the nested
 * Zenject Factory creates instances.
 */
using System;
using System.Collections.Generic;
using CalriNia.ARES.Systems.ObjectInteraction.StackTool;
using CalriNia.Services.HierarchyService;
using Microsoft.MixedReality.Toolkit.UI.BoundsControl;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.ObjectInteraction.CompareTool
{
public class ComparingBoundBox : MonoBehaviour
{
    [Inject]
    private ComparingToolSynchronisation _comparingToolSynchronisation;

    [SerializeField]
    private Transform _baseMovement;
    
    [SerializeField]
    private Transform _baseClipping;
    
    [SerializeField]
    private BoundsControl _boundingBox;
    
    [SerializeField]
    private ComparingClippingPlane _baseClippingPlane;
    
    [SerializeField]
    private ComparingClippingPlane _comparandClippingPlane;

    /// <summary>
    /// With Non, ApplyConstraint holds the moving transform at the local origin.
    /// </summary>
    private CompareAxis _currentAxis = CompareAxis.Non;
    
    public Transform CompareParent;

    /// <summary>
    /// Half of the allowed range; for example a local x of 0.8 on the X axis is clamped to 0.5.
    /// </summary>
    private float _offset = 0.5f;

    private List<Renderer> _currentBaseRenderer = new List<Renderer>();
    private List<Renderer> _currentStackedRenderer = new List<Renderer>();
    
    /// <summary>
    /// True in a frame where ApplyConstraint saw a change; ForcePosition ignores remote values
    /// while it is set.
    /// </summary>
    private bool _isMoving = false;
    private float _movingValue;
    private Vector3 _lastPosition;

    private ComparingClippingPlane _clippingBasePlane;
    private ComparingClippingPlane _clippingStackedPlane;

    public ComparingClippingPlane BaseClippingPlane => _baseClippingPlane;
    public ComparingClippingPlane ComparandClippingPlane => _comparandClippingPlane;

    /// <summary>
    /// Resets _movingValue and applies the configuration's rotation, scale and movement axis.
    /// </summary>
    public void UpdateClippingPlane(BaseCompareClippingConfiguration sentConfig)
    {
        _movingValue = 0f;
        
        _baseClipping.localEulerAngles = sentConfig.BaseRotation;
        
        _baseMovement.localScale = sentConfig.Scale;
        
        _currentAxis = sentConfig.MovementAxis;
        
        // The target bounds are enabled, BoundsControl is disabled and re-enabled while they are
        // on, and then they are disabled again.
        _boundingBox.TargetBounds.enabled = true;
        _boundingBox.enabled = false;
        _boundingBox.enabled = true;
        _boundingBox.TargetBounds.enabled = false;
    }

    /// <summary>
    /// Each part is null-checked; the planes toggled are the ones last passed to SetRenderersBase
    /// and SetRenderersStacked, not the serialized planes.
    /// </summary>
    public void EnableBoundBox(bool isEnabled)
    {
        if (_boundingBox != null)
        {
            _boundingBox.Active = isEnabled;
        }
        
        if (_baseMovement != null)
        {
            _baseMovement.gameObject.SetActive(isEnabled);
        }

        if (_clippingBasePlane != null)
        {
            _clippingBasePlane.ToggleClippingFeature(isEnabled);
        }

        if (_clippingStackedPlane != null)
        {
            _clippingStackedPlane.ToggleClippingFeature(isEnabled);
        }
    }

    private void Update()
    {
        ApplyConstraint();
    }

    private void ApplyConstraint()
    {
        // For example, on the Y axis a position of (0.1, 0.7, 0.2) becomes (0, 0.5, 0), with
        // _movingValue 0.7.
        var pos = _baseMovement.localPosition;
        switch (_currentAxis)
        {
            case CompareAxis.XAxis:
                _movingValue = pos.x;
                pos.x = Mathf.Clamp(_movingValue, -_offset, _offset);
                pos.y = 0;
                pos.z = 0;
                break;
            case CompareAxis.YAxis:
                _movingValue = pos.y;
                pos.y = Mathf.Clamp(_movingValue, -_offset, _offset);
                pos.x = 0;
                pos.z = 0;
                break;
            case CompareAxis.ZAxis:
                _movingValue = pos.z;
                pos.z = Mathf.Clamp(_movingValue, -_offset, _offset);
                pos.y = 0;
                pos.x = 0;
                break;
            case CompareAxis.Non:
                pos.x = 0;
                pos.y = 0;
                pos.z = 0;
                break;
        }

        // Counts as moving if the clamp changed the position this frame or if the position differs
        // from last frame's. _movingValue holds the value read before clamping.
        _isMoving = _baseMovement.localPosition != pos || _lastPosition != pos;
        // The RPC is sent only when the synchronisation dependency was injected.
        if (_comparingToolSynchronisation != null)
        {
            if (_isMoving)
            {
                _comparingToolSynchronisation.RPC_SyncTransform(_movingValue);
            }
        }
        _baseMovement.localPosition = pos;
        _lastPosition = pos;
    }
    
    /// <summary>
    /// The value is not clamped here, but setting _lastPosition means the next Update sees no
    /// movement and sends no RPC unless the clamp changes the value. Non leaves the position as is,
    /// and an undefined axis value throws.
    /// </summary>
    public void ForcePosition(float sentPosition)
    {
        if (!_isMoving)
        {
            var pos = _baseMovement.localPosition;
            switch (_currentAxis)
            {
                case CompareAxis.XAxis:
                    pos.x = sentPosition;
                    break;
                case CompareAxis.YAxis:
                    pos.y = sentPosition;
                    break;
                case CompareAxis.ZAxis:
                    pos.z = sentPosition;
                    break;
                case CompareAxis.Non:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            _baseMovement.localPosition = pos;
            _lastPosition = pos;
        }
    }

    /// <summary>
    /// Removes renderers from the serialized base plane, then registers the given renderers on the
    /// passed plane. The renderers are copied into this component's own list.
    /// </summary>
    public void SetRenderersBase(ComparingClippingPlane clippingPlane, List<Renderer> renderers)
    {
        if (_baseClippingPlane != null)
        {
            _baseClippingPlane.ToggleClippingFeature(false);
            _baseClippingPlane.ClearRenderers(true);
        }

        _currentBaseRenderer?.Clear();
        _currentBaseRenderer?.AddRange(renderers);
        _clippingBasePlane = clippingPlane;
        // With a null plane the renderers stay in the list but are registered nowhere.
        if (_currentBaseRenderer == null || _clippingBasePlane == null)
        {
            return;
        }
        foreach (var rendererItem in _currentBaseRenderer)
        {
            _clippingBasePlane.AddRenderer(rendererItem);
        }
    }
    
    /// <summary>
    /// Works like SetRenderersBase, using the serialized comparand plane and the stacked renderer
    /// list.
    /// </summary>
    public void SetRenderersStacked(ComparingClippingPlane clippingPlane, List<Renderer> renderers)
    {
        if (_comparandClippingPlane != null)
        {
            _comparandClippingPlane.ToggleClippingFeature(false);
            _comparandClippingPlane.ClearRenderers(true);
        }
        
        _currentStackedRenderer?.Clear();
        _currentStackedRenderer?.AddRange(renderers);
        _clippingStackedPlane = clippingPlane;
        if (_currentStackedRenderer == null || _clippingStackedPlane == null)
        {
            return;
        }
        foreach (var rendererItem in _currentStackedRenderer)
        {
            _clippingStackedPlane.AddRenderer(rendererItem);
        }
    }

    /// <summary>
    /// Empties both lists and turns off and clears both serialized planes; the planes passed to the
    /// setters are not touched.
    /// </summary>
    public void ClearRenderers()
    {
        _currentBaseRenderer?.Clear();
        _currentStackedRenderer?.Clear();
        
        if (_baseClippingPlane != null)
        {
            _baseClippingPlane.ToggleClippingFeature(false);
            _baseClippingPlane.ClearRenderers(true);
        }
        
        if (_comparandClippingPlane != null)
        {
            _comparandClippingPlane.ToggleClippingFeature(false);
            _comparandClippingPlane.ClearRenderers(true);
        }
    }

    /// <summary>
    /// Unparents the box; Unity keeps its world position.
    /// </summary>
    public void DetachFormObject()
    {
        transform.parent = null;
    }

    public class Factory : PlaceholderFactory<ComparingBoundBox> { }
}

}
