/*
 * Looks up the services the selection panel needs and builds lookup tables between selection
 * modes, their instances and tab indices. InitializeServices runs the lookups in a fixed order,
 * joined with short-circuit &&. The first failure logs an error, returns false and skips every
 * later step, leaving those fields unset. The mode tables are rebuilt from the selection service's
 * configuration profile whenever the selection service lookup succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.InputService;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using CalriNia.Services.MultiUser;
using CalriNia.Services.SelectionService;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Selection
{
    /// <summary>
    /// Helper class to fetch service instances required by the Selection Panel.
    /// </summary>
    public class SelectionServices
    {
        /// <summary>
        /// Has to be set by the caller before InitializeServices. InitializeInputHandlers reads it
        /// without a null check.
        /// </summary>
        public ICalriNiaInputHandlerProvider InputHandlerProvider;
        public PersistentNetworkIdentity NetworkId;
        private ICalriNiaInteractionPointerInputHandler[] _inputHandlers;
        public ICalriNiaSelectionService SelectionService;
        public IVeldeLinWorldService AppWorldService;
        public MultiUserService MultiUserService;
        public IHierarchyService HierarchyService;
        private LocalizedSelectionGUIPanelConfiguration _localizedSelectionServiceConfig;

        public ICalriNiaInteractionPointerInputHandler[] InputHandlers => _inputHandlers;
        public LocalizedSelectionGUIPanelConfiguration SelectionServiceConfig => _localizedSelectionServiceConfig;
        /// <summary>
        /// Reads through SelectionServiceConfig, so accessing it before FillSelectionModeUiMappings
        /// has run throws NullReferenceException.
        /// </summary>
        public BaseSelectionToolConfiguration[] ToolConfigs => SelectionServiceConfig.ToolConfigurations;

        // From Selection Mode to the selection mode instance.
        public readonly Dictionary<SelectionModes, ISelectionMode> ModeToLocaIndexMapping =
            new Dictionary<SelectionModes, ISelectionMode>();

        // From the Tabs/Togglegroup index to the selection mode.
        public readonly Dictionary<int,ISelectionMode> TabIndexToModeMapping =
            new Dictionary<int, ISelectionMode>();
        
        // From the selection mode to the Tabs/ToggleGroup index.
        public readonly Dictionary<SelectionModes,int> ModeToTabIndexMapping = new Dictionary<SelectionModes, int>();
        
        public bool InitializeServices()
        {
            // Example: if the hierarchy service is missing, SelectionService and the input
            // handlers are already set, but AppWorldService and MultiUserService stay null.
            return InitializeSelectionService() && InitializeInputHandlers() && InitializeHierarchyService() &&
                   InitializeAppWorldService() && InitializeMultiUserService();
        }

        private bool InitializeSelectionService()
        {
            // ### Initialize Selection Service ###
            // Get the selection service. No need to get any of the actual tools,the service does provide the methods
            // for this and allows to get all the information about the configured tools.
            SelectionService = CalnoDex.GetService<ICalriNiaSelectionService>();

            if (SelectionService == null)
            {
                Debug.LogError("SelectionPanelMediator: Could not get SelectionService!");
                return false;
            }

            FillSelectionModeUiMappings();
            return true;
        }

        private void FillSelectionModeUiMappings()
        {
            // The profile is cast to CalriNiaSelectionServiceConfiguration, so a profile of
            // another type throws InvalidCastException here.
            _localizedSelectionServiceConfig = new LocalizedSelectionGUIPanelConfiguration(
                (CalriNiaSelectionServiceConfiguration)SelectionService.ServiceConfiguration.ConfigurationProfile);

            // Clearing first lets a repeated initialization rebuild the tables without Add
            // throwing on keys that already exist.
            ModeToLocaIndexMapping.Clear();
            TabIndexToModeMapping.Clear();
            ModeToTabIndexMapping.Clear();

            // Each option names a type that Activator.CreateInstance builds through its
            // parameterless constructor. One mode instance is then shared by two of the tables.
            for (int i = 0; i < _localizedSelectionServiceConfig.SelectionModes.Length; i++)
            {
                // Assumption here is that the selection mode methods are sorted correctly inside the profile.
                ISelectionMode localizedSelectionMode =
                    (ISelectionMode)Activator.CreateInstance(_localizedSelectionServiceConfig.SelectionModes[i]
                        .SelectionMode);
                // Dictionary.Add throws ArgumentException if two options produce the same Mode, so
                // each mode may appear only once in the profile.
                ModeToLocaIndexMapping.Add(localizedSelectionMode.Mode, localizedSelectionMode);
                // The tab index follows array order. With modes [A, B], tab 0 maps to A and tab 1
                // to B, and ModeToTabIndexMapping holds the inverse.
                TabIndexToModeMapping.Add(i, localizedSelectionMode);
                ModeToTabIndexMapping.Add(localizedSelectionMode.Mode, i);
            }
        }

        private bool InitializeInputHandlers()
        {
            List<ICalriNiaInteractionPointerInputHandler>  inputHandlers =
                InputHandlerProvider.GetInputHandlers<ICalriNiaInteractionPointerInputHandler>();


            // A null list and an empty list both count as failure, so _inputHandlers is assigned
            // only when at least one handler exists.
            if (inputHandlers == null || inputHandlers.Count == 0)
            {
                Debug.LogError("Could not get any input handlers!");
                return false;
            }
            
            // ToArray copies the list, so later changes to the provider's list do not show through
            // InputHandlers.
            _inputHandlers = inputHandlers.ToArray();
            return true;
        }

        private bool InitializeHierarchyService()
        {
            HierarchyService = CalnoDex.GetService<IHierarchyService>();
            if (HierarchyService == null)
            {
                Debug.LogError("Could not get HierarchyService!");
                return false;
            }

            return true;
        }

        private bool InitializeAppWorldService()
        {
            AppWorldService = CalnoDex.GetService<IVeldeLinWorldService>();
            if (AppWorldService == null)
            {
                Debug.LogError("Could not get AppWorldService!");
                return false;
            }

            return true;
        }
        
        private bool InitializeMultiUserService()
        {
            // Cast to the concrete type; if a different ICalriNiaMultiUserService implementation is
            // registered, this throws InvalidCastException.
            MultiUserService = (MultiUserService)CalnoDex.GetService<ICalriNiaMultiUserService>();
            // Casting null yields null, so a missing service reaches this check instead of
            // throwing.
            if (MultiUserService == null)
            {
                Debug.LogError("SelectionPanelMediator: Couldn't get MultiUserService!");
                return false;
            }

            return true;
        }
    }
}
