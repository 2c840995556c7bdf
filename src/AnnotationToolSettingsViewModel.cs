/*
 * Binds annotation tool settings to the UI: eight preset color commands, one flag per preset
 * showing which color is current, a thickness slider and an on/off switch. Each color command
 * writes a preset into the injected AnnotationManager and then UpdateAnnotationColorMode
 * recomputes all eight flags from the manager's current color. The slider converts its value into
 * a thickness on the manager, and the active switch is passed on to AnnotationMediator. Start
 * builds the commands, syncs the flags and registers this object with BindingManager, and
 * OnDestroy removes it again.
 */
using CalriNia.ARES.Systems.ObjectInteraction.Annotation;
using Peppermint.DataBinding;
using UnityEngine;
using Zenject;

public class AnnotationToolSettingsViewModel : BindableMonoBehaviour
{
    /// <summary>
    /// Injected, and must be set before Start runs, because Start reads the manager's color to seed
    /// the flags.
    /// </summary>
    [Inject] private AnnotationManager _annotationManager;
    [Inject] private AnnotationMediator _annotationMediator;

    /// <summary>
    /// Starts true, but this initial value is not pushed to the mediator; only the property setters
    /// below write it there.
    /// </summary>
    private bool _isAnnotationActive = true;
    /// <summary>
    /// These command fields are assigned directly in Start, bypassing SetProperty, before the
    /// object is added as a binding source.
    /// </summary>
    private ICommand _annotationColorMode_Red;
    private ICommand _annotationColorMode_Blue;
    private ICommand _annotationColorMode_Green;
    private ICommand _annotationColorMode_Orange;
    private ICommand _annotationColorMode_SkyBlue;
    private ICommand _annotationColorMode_Yellow;
    private ICommand _annotationColorMode_Pink;
    private ICommand _annotationColorMode_Purple;

    /// <summary>
    /// Raw slider position; the manager receives a converted value computed in
    /// UpdateAnnotationThickness.
    /// </summary>
    private float _annotationThickness_SliderValue;

    /// <summary>
    /// Derived flags written by UpdateAnnotationColorMode; since the eight preset colors all
    /// differ, at most one of them is true after each refresh.
    /// </summary>
    private bool _isAnnotationColorMode_Red;
    private bool _isAnnotationColorMode_Blue;
    private bool _isAnnotationColorMode_Green;
    private bool _isAnnotationColorMode_SkyBlue;
    private bool _isAnnotationColorMode_Orange;
    private bool _isAnnotationColorMode_Yellow;
    private bool _isAnnotationColorMode_Pink;
    private bool _isAnnotationColorMode_Purple;

    private bool _isThicknessUIEnabled;

    /// <summary>
    /// Custom presets with no built-in Unity constant; the orange and purple flags light only when
    /// the manager's color compares equal to these values.
    /// </summary>
    private Color _orangeColor = new Color(0.9529f, 0.3686f, 0.047f, 1f);
    private Color _purpleColor = new Color(0.5764f, 0.047f, 0.9529f, 1f);

    public ICommand AnnotationColorMode_Red
    {
        get
        {
            return _annotationColorMode_Red;
        }
        set
        {
            SetProperty(ref _annotationColorMode_Red, value, "AnnotationColorMode_Red");
        }
    }

    public ICommand AnnotationColorMode_Blue
    {
        get
        {
            return _annotationColorMode_Blue;
        }
        set
        {
            SetProperty(ref _annotationColorMode_Blue, value, "AnnotationColorMode_Blue");
        }
    }

    public ICommand AnnotationColorMode_Green
    {
        get
        {
            return _annotationColorMode_Green;
        }
        set
        {
            SetProperty(ref _annotationColorMode_Green, value, "AnnotationColorMode_Green");
        }
    }

    public ICommand AnnotationColorMode_Orange
    {
        get
        {
            return _annotationColorMode_Orange;
        }
        set
        {
            SetProperty(ref _annotationColorMode_Orange, value, "AnnotationColorMode_Orange");
        }
    }

    public ICommand AnnotationColorMode_SkyBlue
    {
        get
        {
            return _annotationColorMode_SkyBlue;
        }
        set
        {
            SetProperty(ref _annotationColorMode_SkyBlue, value, "AnnotationColorMode_SkyBlue");
        }
    }

    public ICommand AnnotationColorMode_Yellow
    {
        get
        {
            return _annotationColorMode_Yellow;
        }
        set
        {
            SetProperty(ref _annotationColorMode_Yellow, value, "AnnotationColorMode_Yellow");
        }
    }

    public ICommand AnnotationColorMode_Pink
    {
        get
        {
            return _annotationColorMode_Pink;
        }
        set
        {
            SetProperty(ref _annotationColorMode_Pink, value, "AnnotationColorMode_Pink");
        }
    }

    public ICommand AnnotationColorMode_Purple
    {
        get
        {
            return _annotationColorMode_Purple;
        }
        set
        {
            SetProperty(ref _annotationColorMode_Purple, value, "AnnotationColorMode_Purple");
        }
    }

    /// <summary>
    /// The thickness is pushed to the manager after SetProperty on every set, even when the value
    /// did not change.
    /// </summary>
    public float AnnotationThickness_SliderValue
    {
        get
        {
            return _annotationThickness_SliderValue;
        }
        set
        {
            SetProperty(ref _annotationThickness_SliderValue, value, "AnnotationThickness_SliderValue");
            UpdateAnnotationThickness(value);
        }
    }

    /// <summary>
    /// Setting this raises the change event and then calls EnableAnnotation, which both switches
    /// the mediator's mode and stores the flag.
    /// </summary>
    public bool IsAnnotationActive
    {
        get
        {
            return _isAnnotationActive;
        }
        set
        {
            SetProperty(ref _isAnnotationActive, value, "IsAnnotationActive");
            EnableAnnotation(value);
        }
    }

    /// <summary>
    /// Shares the backing field and raises the same "IsAnnotationActive" change event, but only
    /// stores the flag on the mediator and never calls ActivateOrDeactivateAnnotationMode.
    /// </summary>
    public bool IsAnnotationActiveWithoutNotifying
    {
        get
        {
            return _isAnnotationActive;
        }
        set
        {
            SetProperty(ref _isAnnotationActive, value, "IsAnnotationActive");
            _annotationMediator.IsAnnotationActive = value;
        }
    }

    public bool IsAnnotationColorMode_Red
    {
        get
        {
            return _isAnnotationColorMode_Red;
        }
        set
        {
            SetProperty(ref _isAnnotationColorMode_Red, value, "IsAnnotationColorMode_Red");
        }
    }

    public bool IsAnnotationColorMode_Blue
    {
        get
        {
            return _isAnnotationColorMode_Blue;
        }
        set
        {
            SetProperty(ref _isAnnotationColorMode_Blue, value, "IsAnnotationColorMode_Blue");
        }
    }

    public bool IsAnnotationColorMode_Green
    {
        get
        {
            return _isAnnotationColorMode_Green;
        }
        set
        {
            SetProperty(ref _isAnnotationColorMode_Green, value, "IsAnnotationColorMode_Green");
        }
    }

    public bool IsAnnotationColorMode_SkyBlue
    {
        get
        {
            return _isAnnotationColorMode_SkyBlue;
        }
        set
        {
            SetProperty(ref _isAnnotationColorMode_SkyBlue, value, "IsAnnotationColorMode_SkyBlue");
        }
    }

    public bool IsAnnotationColorMode_Orange
    {
        get
        {
            return _isAnnotationColorMode_Orange;
        }
        set
        {
            SetProperty(ref _isAnnotationColorMode_Orange, value, "IsAnnotationColorMode_Orange");
        }
    }

    public bool IsAnnotationColorMode_Yellow
    {
        get
        {
            return _isAnnotationColorMode_Yellow;
        }
        set
        {
            SetProperty(ref _isAnnotationColorMode_Yellow, value, "IsAnnotationColorMode_Yellow");
        }
    }

    public bool IsAnnotationColorMode_Pink
    {
        get
        {
            return _isAnnotationColorMode_Pink;
        }
        set
        {
            SetProperty(ref _isAnnotationColorMode_Pink, value, "IsAnnotationColorMode_Pink");
        }
    }

    public bool IsAnnotationColorMode_Purple
    {
        get
        {
            return _isAnnotationColorMode_Purple;
        }
        set
        {
            SetProperty(ref _isAnnotationColorMode_Purple, value, "IsAnnotationColorMode_Purple");
        }
    }

    public bool IsThicknessUIEnabled
    {
        get
        {
            return _isThicknessUIEnabled;
        }
        set
        {
            SetProperty(ref _isThicknessUIEnabled, value, "IsThicknessUIEnabled");
        }
    }

    /// <summary>
    /// Switches the mediator's mode first, then records the new state in its IsAnnotationActive
    /// property.
    /// </summary>
    private void EnableAnnotation(bool isEnable)
    {
        _annotationMediator.ActivateOrDeactivateAnnotationMode(isEnable);
        _annotationMediator.IsAnnotationActive = isEnable;
    }

    /// <summary>
    /// The flags are synced before registration, so when BindingManager first sees this source, its
    /// commands exist and the flags already match whatever color the manager holds.
    /// </summary>
    void Start()
    {
        _annotationColorMode_Blue = new DelegateCommand(Command_AnnotationColorModeBlue);
        _annotationColorMode_Green = new DelegateCommand(Command_AnnotationColorModeGreen);
        _annotationColorMode_Orange = new DelegateCommand(Command_AnnotationColorModeOrange);
        _annotationColorMode_Pink = new DelegateCommand(Command_AnnotationColorModePink);
        _annotationColorMode_Purple = new DelegateCommand(Command_AnnotationColorModePurple);
        _annotationColorMode_Red = new DelegateCommand(Command_AnnotationColorModeRed);
        _annotationColorMode_Yellow = new DelegateCommand(Command_AnnotationColorModeYellow);
        _annotationColorMode_SkyBlue = new DelegateCommand(Command_AnnotationColorModeSkyBlue);

        UpdateAnnotationColorMode();

        // Registered under this fixed name; OnDestroy removes the same source.
        BindingManager.Instance.AddSource(this, "AnnotationToolSettingsViewModel");
    }

    private void UpdateAnnotationThickness(float value) 
    {
        // Maps the slider value linearly, with 0.0075 as the offset: a value of 0 gives 0.0075,
        // and a value of 50 gives 0.0075 + 0.5 = 0.5075. The division is floating point because
        // value is a float.
        _annotationManager.AnnotationThickness = 0.0075f + value / 100;
    }

    /// <summary>
    /// Each handler sets one preset and then refreshes all eight flags, so the previously selected
    /// flag is cleared in the same step.
    /// </summary>
    private void Command_AnnotationColorModeOrange()
    {
        _annotationManager.AnnotationColor = _orangeColor;

        UpdateAnnotationColorMode();
    }

    private void Command_AnnotationColorModeBlue()
    {
        _annotationManager.AnnotationColor = Color.blue;

        UpdateAnnotationColorMode();
    }

    private void Command_AnnotationColorModeGreen()
    {
        _annotationManager.AnnotationColor = Color.green;

        UpdateAnnotationColorMode();
    }

    private void Command_AnnotationColorModePink()
    {
        // Pink is stored as Color.magenta, and UpdateAnnotationColorMode compares against that
        // same constant.
        _annotationManager.AnnotationColor = Color.magenta;

        UpdateAnnotationColorMode();
    }

    private void Command_AnnotationColorModePurple()
    {
        _annotationManager.AnnotationColor = _purpleColor;

        UpdateAnnotationColorMode();
    }

    private void Command_AnnotationColorModeRed()
    {
        _annotationManager.AnnotationColor = Color.red;

        UpdateAnnotationColorMode();
    }

    private void Command_AnnotationColorModeYellow()
    {
        _annotationManager.AnnotationColor = Color.yellow;

        UpdateAnnotationColorMode();
    }

    private void Command_AnnotationColorModeSkyBlue()
    {
        // Sky blue is stored as Color.cyan, so the SkyBlue flag tests for Color.cyan.
        _annotationManager.AnnotationColor = Color.cyan;

        UpdateAnnotationColorMode();
    }

    /// <summary>
    /// Reads the manager's color afresh for each comparison. For example, after
    /// Command_AnnotationColorModeRed only IsAnnotationColorMode_Red becomes true. If the manager
    /// holds a color that matches no preset, all eight flags become false.
    /// </summary>
    private void UpdateAnnotationColorMode()
    {
        IsAnnotationColorMode_Blue = _annotationManager.AnnotationColor == Color.blue;
        IsAnnotationColorMode_Green = _annotationManager.AnnotationColor == Color.green;
        IsAnnotationColorMode_Orange = _annotationManager.AnnotationColor == _orangeColor;
        IsAnnotationColorMode_Pink = _annotationManager.AnnotationColor == Color.magenta;
        IsAnnotationColorMode_Purple = _annotationManager.AnnotationColor == _purpleColor;
        IsAnnotationColorMode_Red = _annotationManager.AnnotationColor == Color.red;
        IsAnnotationColorMode_Yellow = _annotationManager.AnnotationColor == Color.yellow;
        IsAnnotationColorMode_SkyBlue = _annotationManager.AnnotationColor == Color.cyan;
    }

    /// <summary>
    /// Lets other code show or hide the thickness controls; it only sets the bound flag and does
    /// not touch the manager.
    /// </summary>
    public void EnabledOrDisabledThicknessUI(bool active)
    {
        IsThicknessUIEnabled = active;
    }

    void OnDestroy() 
    {
        // Undoes the AddSource call made in Start when this component is destroyed.
        BindingManager.Instance.RemoveSource(this);
    }
}
