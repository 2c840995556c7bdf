/*
 * Lets the user pick a stream bandwidth from a dropdown, saves the chosen index in the application
 * settings, and sends the matching bitrate to the ISAR preparation mediator. The option list comes
 * from the mediator's bandwidth config, or from the serialized defaults while that config is null.
 * It is rebuilt and re-applied each time the settings finish loading, ISAR becomes ready, or the
 * XR platform changes. Connection details (remote name, codec, bandwidth, depth buffer) are shown
 * only while connected and are reset to "..." otherwise. Handlers are subscribed in Inject and
 * Start and removed in OnDestroy.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Systems.ApplicationSettings;
using CalriNia.ARES.Systems.AppInitialization;
using CalriNia.ARES.Systems.IsarIntegration;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Platform;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using TMPro;
using UnityEngine;
using Zenject;

public class IsarBandwidthDropdownController : MonoBehaviour
{

    private const string CATEGORY_NAME = "General";
    private const string BANDWIDTH_SETTING_KEY = "BandwidthSetting";
    
    [SerializeField] TMP_Dropdown _dropdown;

    [SerializeField] private List<IsarBandwidthData> _defaultBandWidthOptionData;
    
    /// <summary>
    /// Index 1 selects the second option, so the active option list needs at least two entries. The
    /// same default is used when nothing is saved or the dropdown reports -1.
    /// </summary>
    private int  _defaultBandwidthIndex = 1;
    private int  _currentBandwidthIndex = 1;
    
    [Inject] private SettingsManager _settingsManager;

    #region UI Fields

    [Header("Connection Information")]
    [SerializeField] TextMeshProUGUI _nameText;
    [SerializeField] TextMeshProUGUI _codecText;
    [SerializeField] TextMeshProUGUI _bandwidthText;
    [SerializeField] TextMeshProUGUI _depthBufferText;
    #endregion
    
    #region Internal Private Variable Fields

    private IsarPreparationMediator _isarPreparationMediator;
    private ICalriNiaPlatformProvider _platformProvider;
    private ICalnoDexSettingsProvider _settingsService;
    List<IsarBandwidthData> _currentIsarBandwidthConfig;

    /// <summary>
    /// The mediator config, or the editor defaults while it is null.
    /// </summary>
    private List<IsarBandwidthData> BandwidthOptions => _currentIsarBandwidthConfig ?? _defaultBandWidthOptionData;
    #endregion
    

    
    /// <summary>
    /// Zenject calls this before Start. That is why the mediator's config and events are already in
    /// place when Start reads them.
    /// </summary>
    [Inject]
    private void Inject(IsarPreparationMediator isarPreparationMediator)
    {

        _isarPreparationMediator = isarPreparationMediator;
        
        if (_isarPreparationMediator != null)
        {
            _currentIsarBandwidthConfig = _isarPreparationMediator.CurrentIsarBandwidthConfig;
            _isarPreparationMediator.OnIsarInitializedAndReady +=
                IsarPreparationMediator_OnIsarInitializedAndReady;
            _isarPreparationMediator.OnConnectionChanged +=
                IsarPreparationMediator_OnConnectionChanged;
        }
    }

    void Start()
    {
        _platformProvider =
            CalnoDex.GetService<ICalriNiaPlatformProvider>(
                default,
                true);
        
        _platformProvider.XrPlatformChanged += PlatformProvider_XrPlatformChanged;
        
        // Add Listener to our dropdown
        _dropdown.options.Clear();
         // The first fill uses only the serialized defaults; once settings are available,
         // ChangeDropDownText replaces them with the mediator config if one exists.
         _dropdown.AddOptions(GetOptionText(_defaultBandWidthOptionData));
         _dropdown.onValueChanged.AddListener(Dropdown_OnValueChanged);


         _settingsService = CalnoDex.ApplicationSettingsProvider;
         
         // If settings are already initialized the handler runs at once; otherwise it waits for
         // the SettingsInitialized event.
         if (_settingsService.IsInitialized)
         {
             SettingsManager_SettingsInitialized();
         }
         else
         {
             _settingsManager.SettingsInitialized += SettingsManager_SettingsInitialized;
         }
         
         if (_isarPreparationMediator != null)
         {
             var connectionInfo = _isarPreparationMediator.StreamConnectionInfo;

             if (_isarPreparationMediator.ConnectionStatus ==
                 IsarConnectionStatus.Connected)
             {
                 UpdateConnectionInformationTexts(connectionInfo);
             }
             else
             {
                 ResetText();
             }
         }
    }

    private void IsarPreparationMediator_OnIsarInitializedAndReady()
    {
        if (_isarPreparationMediator != null)
        {
            _currentIsarBandwidthConfig = _isarPreparationMediator.CurrentIsarBandwidthConfig;
        }
        
        ChangeDropDownText();
        SetIsarBitrate();
    }

    private void SettingsManager_SettingsInitialized()
    {
        // Removing itself means the saved index is loaded only once per subscription.
        _settingsManager.SettingsInitialized -= SettingsManager_SettingsInitialized;

        
        _currentBandwidthIndex = LoadSavedBandwidth();
        
        ChangeDropDownText();
        SetIsarBitrate();
    }

    private void IsarPreparationMediator_OnConnectionChanged(IsarConnectionStatus status)
    {
        if (status != IsarConnectionStatus.Connected)
        {
            ResetText();
        }
    }

    private void PlatformProvider_XrPlatformChanged(object sender, ICalriNiaXRPlatform xrPlatform)
    {
        if (_isarPreparationMediator != null)
        {
            _currentIsarBandwidthConfig = _isarPreparationMediator.CurrentIsarBandwidthConfig;
        }
        
        
        ChangeDropDownText();
        SetIsarBitrate();
        
        // The stream info from the event argument is shown here rather than the info cached by the
        // mediator.
        if (_isarPreparationMediator.ConnectionStatus == IsarConnectionStatus.Connected)
        {
            UpdateConnectionInformationTexts(xrPlatform.StreamConnectionInfo);
        }
        else
        {
            ResetText();
        }
    }

    private  int LoadSavedBandwidth()
    {
        int savedBandwidth = GetBandwidthValue();
        
        // -1 is the not-found result of GetBandwidthValue. Example: no saved key gives index 1,
        // while a saved 2 selects the third option.
        return savedBandwidth==-1? _defaultBandwidthIndex: savedBandwidth;
    }

    /// <summary>
    /// Assigning _dropdown.value in SetIsarBitrate also raises onValueChanged, so this handler
    /// saves the index too. On that nested call the value already matches, so the assignment is
    /// skipped and the recursion stops.
    /// </summary>
    private void Dropdown_OnValueChanged(int index)
    {
        if (index <= -1)
        {
            index = _defaultBandwidthIndex;
        }

        _currentBandwidthIndex = index;
        
        SaveBandwidthValue(index);
        SetIsarBitrate();
    }

    private void ChangeDropDownText()
    {
        // Clear Options
        _dropdown.ClearOptions();

        // Add Options from isar preparation config, or from editor while that config is null
        _dropdown.AddOptions(GetOptionText(BandwidthOptions));
        
        
    }

    private List<string> GetOptionText(List<IsarBandwidthData> sentData)
    {
        return sentData.Select(x => x.IsarBandwidthName).ToList();
    }

    
    private void SaveBandwidthValue(int bandwidthSetting)
    {
       _settingsManager.SetSettingsValue(CATEGORY_NAME, BANDWIDTH_SETTING_KEY, bandwidthSetting,
           typeof(int));

       _settingsManager.SaveAllSettings();
    }

    /// <summary>
    /// Reads the General category by scanning its entries for the bandwidth key. The read unboxes
    /// with an int cast, so the stored value must be a boxed int. Returns -1 when the key is
    /// absent.
    /// </summary>
    private int GetBandwidthValue()
    {
        ICalnoDexSettingsProvider applicationSettingsProvider = _settingsService;
        
        foreach (var kvp in applicationSettingsProvider.GetParsedSettingsContainer(SettingsCategory.General.ToString()).Settings)
        {
            if (kvp.Key == BANDWIDTH_SETTING_KEY)
            {
                return(int)(kvp.Value);
                
            }
        }

        return -1;
    }

    private void UpdateConnectionInformationTexts(StreamConnectionInfo connectionInfo)
    {
        _nameText.text = connectionInfo.RemoteName;
        _codecText.text = connectionInfo.ConnectionInfo.codecInUse.ToString();

        // Reads the mediator config, or the editor defaults while it is null; the index must be within that list.
        var bandWidth = BandwidthOptions[_currentBandwidthIndex].IsarBandwidthValue.ToString();
        _bandwidthText.text = bandWidth + " Kbs";

        // Only a flag value of exactly 1 shows "On"; any other value shows "Off".
        string depthBuffer = connectionInfo.ConnectionInfo.renderConfig.depthEnabled == 1 ? "On" : "Off";
        _depthBufferText.text = depthBuffer;
    }

    private void ResetText()
    {
        _nameText.text = "...";
        _codecText.text = "...";
        _bandwidthText.text = "...";
        _depthBufferText.text = "...";
    }
    /// <summary>
    /// Without a mediator it returns before doing anything, so the dropdown selection is not synced
    /// either. The bandwidth label is updated only from the mediator config, while the bitrate sent
    /// to the mediator uses BandwidthOptions and so falls back to the defaults.
    /// _currentBandwidthIndex must be a valid index into both lists.
    /// </summary>
    private void SetIsarBitrate()
    {

        if (_isarPreparationMediator == null)
        {
            return;
        }

        // Set launchpad dropdown value
        if (_dropdown.value != _currentBandwidthIndex)
        {
            _dropdown.value = _currentBandwidthIndex;
           
        }

        if (_currentIsarBandwidthConfig != null)
        {
            string bandWidth = _currentIsarBandwidthConfig[_currentBandwidthIndex].IsarBandwidthValue.ToString();
            _bandwidthText.text = bandWidth + " Kbs";
        }

        long streamBitrate = BandwidthOptions[_currentBandwidthIndex].IsarBandwidthValue;
        _isarPreparationMediator.SetStreamBitrate(streamBitrate);
    }

    private void OnDestroy()
    {
        _platformProvider.XrPlatformChanged -= PlatformProvider_XrPlatformChanged;
        
        if (_isarPreparationMediator != null)
        {
            _isarPreparationMediator.OnIsarInitializedAndReady -=
                IsarPreparationMediator_OnIsarInitializedAndReady;
            _isarPreparationMediator.OnConnectionChanged -=
                IsarPreparationMediator_OnConnectionChanged;
        }
    }
}
