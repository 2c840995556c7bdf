/*
 * Creates and tears down the object animation panel from the prefab held in its profile.
 * PassContentBody supplies the parent transform, so it must be called before InitializeGUI; if no
 * parent is set, the panel is instantiated at the scene root.
 */
using CalriNia.ARES.Systems.CollisionTools;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

public class ObjectAnimationGuiController : BaseUiController, IObjectAnimationPanelGUIController
{
    private ObjectAnimationGUIProfile _objectAnimationGUIProfile;
    private Transform _animationPanelGuiParent;
    private ObjectAnimationPanel _objectAnimationPanel;
    
    public ObjectAnimationGuiController(ObjectAnimationGUIProfile guiprofile, CalriNiaGUIActions guiActions) : base(guiActions)
    {
        _objectAnimationGUIProfile = guiprofile;
    }

    protected override ICalriNiaGUIElement InitializeGUI()
    {
        _objectAnimationPanel = Object.Instantiate(_objectAnimationGUIProfile.AnimatinWindowGuiPrefab, _animationPanelGuiParent);
        return base.InitializeGUI(_objectAnimationPanel.gameObject);
    }
    protected override ICalriNiaGUIElement DestroyGui()
    {
        // Unity's bool conversion also treats a destroyed panel as absent. The field is cleared
        // before the object is handed to the base class, so a later call takes the parameterless
        // path.
        if (_objectAnimationPanel)
        {
            var result = _objectAnimationPanel.gameObject;
            _objectAnimationPanel = null;
            return base.DestroyGui(result,true);
        }

        return base.DestroyGui();
    }
    public void PassContentBody(Transform parent)
    {
        this._animationPanelGuiParent = parent;
    }
}
