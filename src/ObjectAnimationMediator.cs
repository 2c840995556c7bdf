using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.ARES.Systems.CollisionTools;
using CalriNia.VeldeLin.Core.GUI;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ObjectAnimationMediator is responsible for handling the connections between the GUI and the GUIController
/// Make sure to configure the GUIContainer asset correctly to match the input file and the desired GUIController
/// </summary>
public class ObjectAnimationMediator : BasePanelMediator
{
    private IObjectAnimationPanelGUIController _guiController;
    private ObjectAnimationPanelGUIContainer _guiContainer;
    private ObjectAnimationGuiActions _guiActions;


    [Header("Settings")]
    [SerializeField] [Tooltip("List of GUIContainers for configuring different GUI settings for different target devices")] 
    private List<ObjectAnimationPanelGUIContainer> _guiContainers;


    /// <summary>
    /// _guiController stays null until this runs, so OpenGUI, CloseGUI and PassContentToController
    /// have to be called after Initialize. base.Initialize runs before the container, actions and
    /// controller are chosen from _guiContainers.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();

        InitializeGuiParameters(_guiContainers, out _guiContainer, out _guiActions, out _guiController);
    }

    /// <summary>
    /// The close action goes through CloseGUI, so the base mediator and the controller always close
    /// together.
    /// </summary>
    public override CalriNiaGUIActions SetGuiActions()
    {
        return new ObjectAnimationGuiActions
        {
            CloseGUI = CloseGUI
        };
    }

    public override void OpenGUI()
    {
        base.OpenGUI();
        _guiController.OpenGUI();
    }

    public override void CloseGUI()
    {
        base.CloseGUI();
        _guiController.CloseGui();
    }

    public override void PassContentToController(Transform contentParent)
    {        
        _guiController.PassContentBody(contentParent);
    }
}
