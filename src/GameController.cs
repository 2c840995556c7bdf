/*
 * Demo driver for ExampleSOViewModel: on Start it gives each of the view model's four commands a
 * DelegateCommand that logs a message when executed. Whether a command may run is read from the
 * matching public bool, so toggling that bool in the inspector changes the answer at the next
 * check.
 */
#region Using Statements

using Peppermint.DataBinding;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using System;
using UnityEngine;

#endregion // Using Statements

public class GameController : MonoBehaviour
{
    #region Members
    [SerializeField]
    private ExampleSOViewModel ViewModel;

    [Header("Test to deactivate Command Buttons")]
    public bool Command1Executeable = false;
    public bool Command2Executeable = false;
    public bool Command3Executeable = false;
    public bool Command4Executeable = false;
    #endregion //Members

    #region Methods

    /// <summary>
    /// Needs ViewModel assigned in the inspector; a missing asset makes these assignments throw.
    /// </summary>
    void Start()
    {
        // Assigning a Method/Executable (Delegate) to Command
        ViewModel.FirstCommand = new DelegateCommand(() => Method1(), () => CanExecuteMethod1());
        ViewModel.SecondCommand = new DelegateCommand(() => Method2(), () => CanExecuteMethod2());
        ViewModel.ThirdCommand = new DelegateCommand(() => Method3(), () => CanExecuteMethod3());
        ViewModel.FourthCommand = new DelegateCommand(() => Method4(), () => CanExecuteMethod4());
    }

    // Change Values
    private void SetIntValue(int value)
    {
        // Writes go through the view model's setter, so they reach SetProperty and not the backing
        // field directly.
        ViewModel.IntValue = value;
    }

    private void SetStringValue(string value)
    {
        ViewModel.StringValue = value;
    }

    private void SetFloatValue(float value)
    {
        ViewModel.FloatValue = value;
    }
    // Demo Methods
    private void Method1()
    {
        Debug.Log("Command 1 was executed");
    }
    private bool CanExecuteMethod1()
    {
        // This flag defaults to false, so command 1 reports that it cannot execute until the flag
        // is set.
        return Command1Executeable;
    }
    private void Method2()
    {
        Debug.Log("Command 2 was executed");
    }
    private bool CanExecuteMethod2()
    {
        return Command2Executeable;
    }
    private void Method3()
    {
        Debug.Log("Command 3 was executed");
    }
    private bool CanExecuteMethod3()
    {
        return Command3Executeable;
    }
    private void Method4()
    {
        Debug.Log("Command 4 was executed");
    }
    private bool CanExecuteMethod4()
    {
        return Command4Executeable;
    }



    #endregion //Methods
}
