/*
 * Serializable inspector pair of a view model type and a property name on it, used to pick a
 * data-binding target. The type choice is limited to implementers of INotifyPropertyChanged, and
 * GetPathCandidates offers its public property names, value properties first and then
 * ICommand-typed ones. Reading SelectedPath or EnumTypeString first re-inspects the chosen
 * property and stores its short enum type name, or an empty string when it is not an enum.
 */
#region Using Statements

using Peppermint.DataBinding;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using Sirenix.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit;
using UtilityBox;

#endregion // Using Statements

[Serializable]
[Tooltip("Select a View Model and a Binding Path for Data Binding")]
public class BindingPath
{
    #region Members

    [SerializeField]
    [Implements(typeof(INotifyPropertyChanged), TypeGrouping.ByNamespace)]
    [Tooltip("View Model for Data Binding")]
    private SystemType ViewModel;

    [Tooltip("Reference to Property or ICommand of the View Model")]
    [SerializeField]
    private String Path;

    /// <summary>
    /// Short enum name of the selected property, or empty when it is not an enum; it is left
    /// unchanged while no view model type is set, because the refresh then returns early.
    /// </summary>
    private String _enumTypeString;

    [Tooltip("String representation of Path.")]
    [OdinSerialize]
    public String SelectedPath
    {
        get
        {
            GetStringOfSelectedType();
            return Path;
        }
    }

    private bool _isEnum
    {
        get { return !_enumTypeString.IsNullOrEmpty(false); }
    }

    [OdinSerialize]
    public string EnumTypeString
    {
        get
        {
            GetStringOfSelectedType();
            return _enumTypeString;
        }
        // A value set here is overwritten on the next read whenever a view model type is selected.
        set
        {
            _enumTypeString = value;
        }
    }


    #endregion //Members

    #region Public API

    public void Clear()
    {
        // _enumTypeString is not reset here and keeps its last value until a model is chosen again
        // and EnumTypeString or SelectedPath is read.
        ViewModel = null;
        Path = String.Empty;
    }

    #endregion //Public API

    #region Helpers

    private IEnumerable GetPathCandidates()
    {
        if (ViewModel == null || ViewModel.Type == null)
        {
            return null;
        }
        List<MemberInfo> baseProperties = ViewModel.Type.GetMembers().ToList().Where(IsPathCandidate).ToList();
        List<MemberInfo> commandProperties = baseProperties.Where(IsCommand).OrderBy(mem => mem.Name).ToList();
        List<MemberInfo> valueProperties = baseProperties.Except(commandProperties).OrderBy(mem => mem.Name).ToList();
        // Value properties come first and commands second, each group sorted by name: FloatValue,
        // FirstCommand and IntValue yield FloatValue, IntValue, FirstCommand.
        valueProperties.AddRange(commandProperties);
        return valueProperties.Select(mem => mem.Name).ToList();
    }

    private static bool IsCommand(MemberInfo mem)
    {
        PropertyInfo prop = mem as PropertyInfo;
        if (prop == null)
        {
            return false;
        }
        if (!prop.PropertyType.IsInterface)
        {
            return false;
        }
        // True when the property's declared type is ICommand itself or an interface ICommand
        // derives from; a property typed as a class that implements ICommand is not counted.
        return prop.PropertyType.IsAssignableFrom(typeof(ICommand));
    }

    private static bool IsPathCandidate(MemberInfo member)
    {
        if (member == null)
        {
            return false;
        }
        if (member.MemberType != MemberTypes.Property)
        {
            return false;
        }
        // name and hideFlags are properties of every UnityEngine.Object, so view models deriving
        // from it would otherwise list them.
        if (member.Name == "name" || member.Name == "hideFlags")
        {
            return false;
        }
        return true;
    }

    private void GetStringOfSelectedType()
    {
        if (ViewModel == null || ViewModel.Type == null)
        {
            return;
        }

        MemberInfo mem = ViewModel.Type.GetMembers()
            .Where(x => x.MemberType == MemberTypes.Property)
            .FirstOrDefault(x => x.Name == Path);
        Type type = mem.GetReturnType();

        if (type != null)
        {
            if (type.IsEnum)
            {
                String typeName = type.ToString();
                // Keeps the text after the last dot, so Game.Modes.Difficulty gives Difficulty.
                string enumTypeString = typeName.Substring(typeName.LastIndexOf('.') + 1);
                EnumTypeString = enumTypeString;
                return;
            }
        }
        EnumTypeString = "";
    }

    private bool IsBindingModelSelected()
    {
        if (ViewModel != null && ViewModel.Type != null)
        {
            return true;
        }
        return false;
    }

    private bool IsPathSelected()
    {
        return Path.IsNullOrWhitespace();
    }

    #endregion //Helpers
}
