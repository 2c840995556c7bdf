/*
 * Serializes a GUI controller type limited to implementations of
 * IObjectAnimationPanelGUIController, together with an animation GUI profile.
 * PassParametersToParentClassContainer copies both into the base container's fields.
 */
using CalriNia.ARES.Runtime.Systems.ObjectAnimation;
using CalriNia.ARES.Systems.CollisionTools;
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using System;
using UnityEngine;

//This class is a toolbox for all GUI Input parameters

[Serializable]
public class ObjectAnimationPanelGUIContainer : BaseCalnoDexGUIContainer
{
    /// <summary>
    /// The Implements attribute limits the type picker to classes that implement
    /// IObjectAnimationPanelGUIController.
    /// </summary>
    [Implements(typeof(IObjectAnimationPanelGUIController), TypeGrouping.None)]
    [SerializeField]
    private SystemType _GUIController;
    [SerializeField] private ObjectAnimationGUIProfile _guiProfile;
    public ObjectAnimationGUIProfile GUIProfile { get => _guiProfile; }

    public override void PassParametersToParentClassContainer()
    {
        // Must run before the base class uses its controller or profile fields.
        base._GUIController = _GUIController;
        _GUIProfile = _guiProfile;
    }
}
