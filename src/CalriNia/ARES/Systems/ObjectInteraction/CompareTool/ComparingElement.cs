/*
 * Wraps one side of a comparison: a hierarchy element, its renderers, and the import id and local
 * scale of the nearest AresModel at or above it. It also holds whether this side is element A.
 * Assigning Model refreshes the renderers and id and switches the A-to-B flag off on the
 * previously assigned element and its children. ApplyAtoBMode sets the flag on the current element
 * and all its children, marking each with this side's A or B role.
 */
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.Services.HierarchyService;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.CompareTool
{
public class ComparingElement
{
    public string Id;
    public Vector3 ParentScale;

    private bool _isAModel;
    
    private HierarchyTreeElement _model;
    private HierarchyTreeElement _lastUsedModel;
    public HierarchyTreeElement Model
    {
        get => _model;
        // Blocks until UpdateModelAsync finishes; that method contains no await, so it completes
        // synchronously.
        set => UpdateModelAsync(value).GetAwaiter().GetResult();
    }

    private ComparingTool _comparingTool;
    
    private List<Renderer> _childrenRenderers;
    
    public List<Renderer> ChildrenRenderers => _childrenRenderers;
    

    public ComparingElement(bool isAModel, ComparingTool comparingTool)
    {
        _comparingTool = comparingTool;
        _isAModel = isAModel;
    }

    public void SetAMode(bool isAMode)
    {
        _isAModel = isAMode;
    }

    private async Task UpdateModelAsync(HierarchyTreeElement newModel)
    {
        _model = newModel;
        _childrenRenderers = GetRenderers();
        Id = GetImportIdFromTop();

        // Assigning the same element twice makes it the previous element too, so its flag is
        // switched off. Children are skipped when the previous element lacks the property.
        if (_lastUsedModel != null)
        {
            var lastAProperty = _lastUsedModel.GetProperty<ElementAToBModeProperty>();
            if (lastAProperty != null)
            {
                lastAProperty.IsElementAMode = _isAModel;
                lastAProperty.Value = false;
                ChangePropertyAllChildren(false, _lastUsedModel);
            }
        }

        _lastUsedModel = _model;
    }

    public void ApplyAtoBMode(bool isEnabled)
    {
        if (_model == null)
        {
            return;
        }

        var elementAProperty = _model.GetProperty<ElementAToBModeProperty>();
        if (elementAProperty == null)
        {
            return;
        }

        // Each flagged element records whether it belongs to the A side before its value changes.
        elementAProperty.IsElementAMode = _isAModel;
        elementAProperty.Value = isEnabled;
        ChangePropertyAllChildren(isEnabled, _model);
    }

    public bool HasId(string modelId)
    {
        return Id == modelId;
    }

    /// <summary>
    /// Returns the string "Null" when there is no model or no AresModel is found. ParentScale
    /// becomes one in the second case and is left unchanged in the first.
    /// </summary>
    private string GetImportIdFromTop()
    {
        if (_model == null)
        {
            return "Null";
        }

        var node = _model.ModelNode;

        var component = node.GetComponent<AresModel>();
        if (component != null)
        {
            var importId = component.ImportId.ToString();
            ParentScale = component.gameObject.transform.localScale;
            return importId;
        }

        while (node != null)
        {
            component = node.GetComponent<AresModel>();
            if (component != null)
            {
                var importId = component.ImportId.ToString();
                ParentScale = component.gameObject.transform.localScale;
                return importId;
            }

            node = node.parent;
        }
        
        ParentScale = Vector3.one;
        return "Null";
    }

    /// <summary>
    /// Only children that carry the property are changed; the parent itself is handled by the
    /// caller.
    /// </summary>
    private void ChangePropertyAllChildren(bool isEnabled, HierarchyTreeElement parent)
    {
        foreach (var child in parent.AllChildren)
        {
            var elementAProperty = child.GetProperty<ElementAToBModeProperty>();
            if (elementAProperty != null)
            {
                elementAProperty.IsElementAMode = _isAModel;
                elementAProperty.Value = isEnabled;
            }
        }
    }

    public bool HasModel()
    {
        return _model != null && _model.ModelNode != null;
    }

    /// <summary>
    /// Clears the old list in place before it is replaced, so a list obtained earlier from
    /// ChildrenRenderers becomes empty. Returns null when there is no model.
    /// </summary>
    private List<Renderer> GetRenderers()
    {
        _childrenRenderers?.Clear();
        
        if (_model == null)
        {
            return null;
        }

        return _model.ModelNode.GetComponentsInChildren<Renderer>().ToList();
    }

}

}
