/*
 * Hand menu settings window that keeps the SelectionMode, ManipulationMode and GeneralMode
 * settings free of repeated tool choices. The mediator snapshots the three multi-enum values from
 * the ToolCustomization category when it initializes. Every write goes to the settings provider
 * first. For those three keys, the new value is then checked for duplicates. A duplicate makes the
 * mediator write back the last accepted snapshot, push it to the GUI row through the controller
 * and raise a notification. A clean value replaces the snapshot. The container and profile classes
 * wire the serialized controller type, profile and row prefab into the generic settings base
 * classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Systems.ApplicationSettings;
using CalriNia.ARES.Systems.Notifications;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using CalriNia.VeldeLin.Definitions.NotificationService;
using CalriNia.Services.ApplicationSettingsProvider;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.HandMenuSettings
{
    [Serializable]
    public class HandMenuSettingsGUIContainer : SettingsManagerGUIContainer<HandMenuSettingsGUIMediator>
    {
        /// <summary>
        /// The Implements attribute limits the inspector's type picker to types that implement
        /// IARESSettingsGUIController.
        /// </summary>
        [SerializeField]
        [Implements(typeof(IARESSettingsGUIController), TypeGrouping.None)]
        private SystemType _GUIController;

        [SerializeField] 
        private HandMenuSettingsGUIProfile _gUIProfile;
        
        public override ARESSettingsGUIProfile<HandMenuSettingsGUIMediator> SettingsProfile
        {
            get => _gUIProfile;
        }
        
        /// <summary>
        /// Copies this container's serialized controller type and profile into the base-class
        /// fields, so base code reading _GUIController and _GUIProfile sees the values set on this
        /// container.
        /// </summary>
        public override void PassParametersToParentClassContainer()
        {
            base._GUIController = _GUIController;
            _GUIProfile = _gUIProfile;
        }
    }

    public class HandMenuSettingsGUIController : BaseSettingsGUIController<HandMenuSettingsGUIMediator>
    {
        protected override SettingsGUIBehaviour<HandMenuSettingsGUIMediator> SettingsBase { get; set; }

        public HandMenuSettingsGUIController(HandMenuSettingsGUIProfile profile, SettingsGUIActions<HandMenuSettingsGUIMediator> guiActions) : base(profile, guiActions)
        {
        }

        /// <summary>
        /// Sets the bool toggle at rowIndex without going through user input. Rows are counted over
        /// every SettingsBoolGUIType under the items parent, inactive ones included.
        /// </summary>
        public void UpdateHandAttachmentGUI(int rowIndex, bool value)
        {
            
            // Unity's bool conversion also treats a destroyed SettingsBase as absent, so nothing
            // happens before the GUI element exists.
            if (!SettingsBase)
            {
                return;
            }

            // A rowIndex outside the found toggles throws from the array indexer.
            SettingsBase.SettingsItemsParent.GetComponentsInChildren<SettingsBoolGUIType>(true)[rowIndex]
                .SetValueExternally(value);
        }
    }

    public class HandMenuSettingsGUIElement : SettingsGUIBehaviour<HandMenuSettingsGUIMediator>
    {   
    }

    /// <summary>
    /// Supplies HandMenuSettingsGUIElement as the prefab that the settings GUI instantiates for
    /// this window.
    /// </summary>
    [CreateAssetMenu(menuName = "CalriNia/ARES/HandMenu Settings GUI Profile", fileName = "HandMenuSettingsGUIProfile")]
    public class HandMenuSettingsGUIProfile : ARESSettingsGUIProfile<HandMenuSettingsGUIMediator>
    {   
        [SerializeField] 
        private HandMenuSettingsGUIElement _handMenuSettingsGUIElement;

        public override SettingsGUIBehaviour<HandMenuSettingsGUIMediator> SettingBasePrefab
        {
            get => _handMenuSettingsGUIElement;
        }
    }

    public class HandMenuSettingsGUIMediator : BaseSettingsWindow<HandMenuSettingsGUIMediator>
    {
        /// <summary>
        /// Serialized as the concrete container type so Unity can show the fields, then exposed to
        /// the base class as the generic type through GUIContainers.
        /// </summary>
        [SerializeField] 
        private List<HandMenuSettingsGUIContainer> _guiContainers;

        //for simultaneous similarSelectionOrManipulation checks
        private readonly List<int> _previousSelectionValues = new List<int>();
        private readonly List<int> _previousManipulationValues = new List<int>();
        private readonly List<int> _previousGeneralModeValues = new List<int>();

        public ARESAcknowledgementNotificationContainer SimilarModeActivationFailedNotification;
        public ARESAcknowledgementNotificationContainer EmptyHandAttachmentModeNotification;

        /// <summary>
        /// These keys must match the setting names in the ToolCustomization category (the hands': HandAttachment).
        /// </summary>
        private const string MODE_SELECTION = "SelectionMode";
        private const string MODE_MANIPULATION = "ManipulationMode";
        private const string MODE_GENERAL = "GeneralMode";
        private const string MODE_LEFTHAND = "LeftHand";
        private const string MODE_RIGHTHAND = "RightHand";

        //Row of the SettingsGUIBehaviour Lists setting object
        private const int GENERAL_ROW_INDEX = 0;
        private const int MANIPULATION_ROW_INDEX = 1;
        private const int SELECTION_ROW_INDEX = 2;
        
        private const int HANDATTACHMENT_LEFTHAND_ROW_INDEX = 0;
        private const int HANDATTACHMENT_RIGHTHAND_ROW_INDEX = 1;
        
        /// <summary>
        /// ConvertAll builds a new list on each read, so changes to the returned list don't reach
        /// _guiContainers.
        /// </summary>
        protected override List<SettingsManagerGUIContainer<HandMenuSettingsGUIMediator>> GUIContainers
        {
            get => _guiContainers.ConvertAll(container => (SettingsManagerGUIContainer<HandMenuSettingsGUIMediator>)container);
        }

        /// <summary>
        /// The as cast yields null if the base controller is of another type.
        /// </summary>
        private HandMenuSettingsGUIController _handMenuSettingsGUIController
        {
            get => _GUIElementGUIController as HandMenuSettingsGUIController;
        }

        /// <summary>
        /// The snapshot has to follow base initialization, because it reads from SettingsProvider.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            SaveSelectionAndManipulationValues();
        }

        private void SaveSelectionAndManipulationValues()
        {
            // Each of the three keys must exist in the category and hold a MultiEnum, or the
            // lookup or cast throws.
            IParsedSettingsContainer cachedSettings = SettingsProvider.GetParsedSettingsContainer(SettingsCategory.ToolCustomization.ToString());
                        
            // cast setting to MultiEnum
            var selectionSetting = (MultiEnum)cachedSettings.Settings[MODE_SELECTION];
            var selectionSettingValues = selectionSetting.MultiEnums;
            
            // AddRange appends to the lists, so they hold the values read at initialization plus
            // anything already in them.
            _previousSelectionValues.AddRange(selectionSettingValues);
            
            var manipulationSetting = (MultiEnum)cachedSettings.Settings[MODE_MANIPULATION];
            var manipulationSettingValues = manipulationSetting.MultiEnums;
            
            _previousManipulationValues.AddRange(manipulationSettingValues);
            
            var generalModeSetting = (MultiEnum)cachedSettings.Settings[MODE_GENERAL];
            var generalModeSettingValues = generalModeSetting.MultiEnums;
            
            _previousGeneralModeValues.AddRange(generalModeSettingValues);
        }

        protected override void SetSettings<T>(string category, string toolMode, T storedValue)
        {
            // The value is stored before validation, so a duplicate is briefly saved and then
            // overwritten by the revert in UpdateSelectedTool.
            SettingsProvider.TrySetValueToSettings(category, toolMode, storedValue, true);
            
            // Keys other than the three mode keys are stored with no duplicate check.
            if (toolMode == MODE_SELECTION)
            {
                UpdateSelectedTool(_previousSelectionValues, SELECTION_ROW_INDEX, storedValue, category, toolMode);
            }
            else if (toolMode == MODE_MANIPULATION)
            {
                UpdateSelectedTool(_previousManipulationValues, MANIPULATION_ROW_INDEX, storedValue, category, toolMode);
            }
            else if (toolMode == MODE_GENERAL)
            {
                UpdateSelectedTool(_previousGeneralModeValues, GENERAL_ROW_INDEX, storedValue, category, toolMode);
            }
        }
        
        /// <summary>
        /// Compares the new multi-enum against the duplicate rule. On a duplicate it reverts
        /// settings and GUI to previousValues. Otherwise it makes the new list the accepted
        /// snapshot. previousValues is the caller's own list, so it is changed in place.
        /// </summary>
        private void UpdateSelectedTool<T>(List<int> previousValues, int rowIndex, T storedValue, string category, string key)
        {
            // storedValue is treated as a MultiEnum here, since only the multi-enum mode keys lead
            // to this call.
            MultiEnum setting = (MultiEnum)Convert.ChangeType(storedValue, typeof(MultiEnum));
            var settingValues = setting.MultiEnums;

            if (GetDuplicateModes(settingValues).Count > 0 )
            {
                // Builds the revert value from the last accepted snapshot, e.g. [0,1,3] when the
                // rejected value was [0,3,3].
                MultiEnum resetSetting = new (previousValues);
                SettingsProvider.TrySetValueToSettings(category, key, resetSetting, true);
                // Updating the row keeps the dropdowns showing the reverted values, not the
                // rejected ones.
                _handMenuSettingsGUIController.UpdateSelectionGUI(rowIndex, resetSetting);
                _notificationService.CreateNotification(SimilarModeActivationFailedNotification);
            }
            else
            {
                // Clear then AddRange keeps this list as its own copy, separate from the setting's
                // MultiEnums list.
                previousValues.Clear();
                previousValues.AddRange(settingValues);
            }
        }
        

        /// <summary>
        /// Returns one entry per non-zero value that occurs more than once, so the caller only
        /// tests Count &gt; 0. For [0,0,2,2,3] the zeros are dropped, only the group for 2 has two
        /// members, and the result is [true]. For [1,0,0] the result is empty, since repeated zeros
        /// never count.
        /// </summary>
        private List<bool> GetDuplicateModes(List<int> dropDownIndexes)
        {
            var duplicates = dropDownIndexes
                .Where(g => g != 0)
                .ToList()
                .GroupBy(i => i)
                .Where(j => j.Count() > 1)
                .Select(value => true)
                .Where(value => value)
                .ToList();

            return duplicates;
        }
    }
}
