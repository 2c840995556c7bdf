/*
 * A Unity launcher lets the user pick a hardware graphics adapter and then starts another
 * executable with that choice. On start it reads the executable's folder from the 64-bit HKLM
 * registry view, fills the dropdown from DXGI adapters, and listens for selection changes. The
 * chosen dropdown position is kept as a string and passed as a device-index argument when
 * StartApplication runs, after which the launcher quits. If the registry value is missing, an
 * error object is shown and the canvas group stops accepting input.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using SharpDX.DXGI;
using TMPro;
using UnityEngine;
using Microsoft.Win32;

public class SpaceLauncherManager : MonoBehaviour
{
    private static string UNITY_GRAPHICS_ADAPTER_SELECTION_CMD_ARG = "-force-device-index ";

    private string _adapterId = "";
    [SerializeField]
    private TMP_Dropdown _dropdown;
    [SerializeField]
    private GameObject _error;
    [SerializeField]
    private CanvasGroup _canvasGroup;

    private string _spaceExePath = string.Empty;
    void Start()
    {
        GetApplicationPath();
        _dropdown.ClearOptions();
        // PopulateDropDown also resets the stored choice to "0", matching the dropdown's first
        // entry.
        _dropdown.AddOptions(PopulateDropDown());
        _dropdown.onValueChanged.AddListener(Dropdown_OnValueChanged);
    }

    private void GetApplicationPath()
    {
        const string PATH = "Path";
        bool pathFound = false;

        using (RegistryKey rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
        {
            using (RegistryKey calriniaRk = rk.OpenSubKey(@"SOFTWARE\CalriNia GmbH\Calrinia Space"))
            {
                if (calriniaRk != null)
                {
                    object calriniaPath = calriniaRk.GetValue(PATH);
                    if (calriniaPath != null)
                    {
                        // The file name is appended with no separator, so the stored folder value
                        // must already end with one.
                        _spaceExePath = calriniaPath + "Calrinia Space.exe";
                        pathFound = true;
                    }
                }
            }
        }
        
        if (!pathFound)
        {
            _error.SetActive(true);
            _canvasGroup.interactable = false;
        }
    }

    private List<string> PopulateDropDown()
    {
        List<string> options = new List<string> { };
         using (var factory = new Factory1())
         {
            for(int adapterIndex = 0;adapterIndex < factory.GetAdapterCount1();adapterIndex++)
            using (var adapter = factory.GetAdapter1(adapterIndex))
            {
                var desc = adapter.Description1;
                if (!desc.Flags.HasFlag(SharpDX.DXGI.AdapterFlags.Software))
                {
                    // Labels keep the DXGI enumeration index, so skipped software adapters leave
                    // gaps, e.g. labels 0 and 2 when adapter 1 is software.
                    options.Add($"{adapterIndex}: {desc.Description.Trim()}");
                }
            }
        }
        _adapterId = "0";
        return options;
    }

    private void Dropdown_OnValueChanged(int index)
    {
        // Stores the dropdown position, not the number parsed from the label.
        _adapterId = index.ToString();
    }

    public void StartApplication()
    {
        // The constant ends with a space, giving e.g. "-force-device-index 0".
        Process.Start(_spaceExePath, UNITY_GRAPHICS_ADAPTER_SELECTION_CMD_ARG + _adapterId);
        Application.Quit();
    }
}
