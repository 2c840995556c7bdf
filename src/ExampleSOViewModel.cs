/*
 * ScriptableObject view model, creatable from the asset menu, that exposes three value properties
 * and four ICommand properties for data binding. Every setter passes its backing field to the base
 * class's SetProperty.
 */
#region Using Statements

using CalriNia.ARES.Runtime.GlobalGUI.DataBinding;
using JetBrains.Annotations;
using Peppermint.DataBinding;
using UnityEngine;

#endregion // Using Statements

[CreateAssetMenu(menuName = "DataBinding/ViewModels/Example View Model")]
public class ExampleSOViewModel : SerializedBindableScriptableObject
{

    #region Members

    private float _floatValue;

    private string _stringValue;

    private int _intValue;

    /// <summary>
    /// The command fields start out null; GameController.Start assigns one DelegateCommand to each
    /// of them.
    /// </summary>
    private ICommand _firstCommand;

    private ICommand _secondCommand;

    private ICommand _thirdCommand;

    private ICommand _fourthCommand;


    /// <summary>
    /// BindingPath lists the value properties before the ICommand ones, each group sorted
    /// alphabetically, so IntValue comes before StringValue and FourthCommand before SecondCommand.
    /// </summary>
    [SerializeField]
    public float FloatValue
    {
        get { return _floatValue; }
        set { SetProperty(ref _floatValue, value); }
    }

    [SerializeField]
    public string StringValue
    {
        get { return _stringValue; }
        set { SetProperty(ref _stringValue, value); }
    }

    [SerializeField]
    public int IntValue
    {
        get { return _intValue; }
        set { SetProperty(ref _intValue, value); }
    }

    [SerializeField]
    public ICommand FirstCommand
    {
        get { return _firstCommand; }
        set { SetProperty(ref _firstCommand, value); }
    }

    [SerializeField]
    public ICommand SecondCommand
    {
        get { return _secondCommand; }
        set { SetProperty(ref _secondCommand, value); }
    }

    [SerializeField]
    public ICommand ThirdCommand
    {
        get { return _thirdCommand; }
        set { SetProperty(ref _thirdCommand, value); }
    }

    [SerializeField]
    public ICommand FourthCommand
    {
        get { return _fourthCommand; }
        set { SetProperty(ref _fourthCommand, value); }
    }

    #endregion //Members
}
