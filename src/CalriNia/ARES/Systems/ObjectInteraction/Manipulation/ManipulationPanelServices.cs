/*
 * Gathers the services and configuration the manipulation panel needs into one holder.
 * InitializeDependencies resolves them from CalnoDex in a fixed order and stops at the first
 * missing one, returning false. Fields resolved before the failure stay set. InputHandlerProvider
 * is not resolved here and must be assigned before that call. The configuration getters read the
 * localized wrapper created during the manipulation service step, so they work only after that
 * step succeeded.
 */
using CalriNia.Services.MultiUser;
using CalriNia.Services.ManipulationService;
using UnityEngine;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.InputService;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    public class ManipulationPanelServices
    {
        /// <summary>
        /// This is assigned from outside. InitializeInputHandlers dereferences it and throws
        /// NullReferenceException if it is still null.
        /// </summary>
        public ICalriNiaInputHandlerProvider InputHandlerProvider;
        public MultiUserService MultiUserService;
        public ICalriNiaManipulationService ManipulationService;
        public IHierarchyService HierarchyService;
        public ICalriNiaNotificationService NotificationService;
        /// <summary>
        /// This is filled only when the provider returns at least one pointer handler.
        /// </summary>
        public ICalriNiaInteractionPointerInputHandler[] InputHandlers;
        public ICalnoDexSettingsProvider SettingsProvider;
        public CalriNiaManipulationServiceConfiguration ServiceConfig;
        public LocalizedCalriNiaManipulationServiceConfiguration LocalizedServiceConfig;

        /// <summary>
        /// This is read from CalnoDex on every access rather than stored, so AppWorld goes through
        /// the current world service each time.
        /// </summary>
        public IVeldeLinWorldService AppWorldService => CalnoDex.AppWorldService;
        public Transform AppWorld => AppWorldService.AppWorldTransform;

        public LocalizedManipulationToolConfiguration[] LocalizedToolConfigs =>
            LocalizedServiceConfig.LocalizedToolConfigurations;

        public MultipleObjectBehaviorType[] MultipleObjectBehaviorTypes =>
            LocalizedServiceConfig.MultipleObjectBehaviorTypes;

        /// <summary>
        /// These getters index into the localized configuration's lists, and an index outside them
        /// throws. Calling them before InitializeManipulationService has run fails because
        /// LocalizedServiceConfig is still null.
        /// </summary>
        public ReferenceSpace GetReferenceSpaceFromConfig(int index) =>
            LocalizedServiceConfig.ReferenceSpaces[index];

        public BoundsType GetBoundsTypeFromConfig(int index) => LocalizedServiceConfig.BoundsTypes[index];

        public ReferencePosition GetReferencePositionFromConfig(int index) =>
            LocalizedServiceConfig.ReferencePositions[index];

        /// <summary>
        /// Order matters: the manipulation service step creates LocalizedServiceConfig, and each
        /// failing step skips the rest. After a false return, later fields keep their previous
        /// values, which are null on a fresh instance.
        /// </summary>
        public bool InitializeDependencies()
        {
            if (!InitializeMultiUserService()) return false;
            if (!InitializeManipulationService()) return false;
            if (!InitializeInputHandlers()) return false;
            if (!InitializeHierarchyService()) return false;
            if (!InitializeNotificationService()) return false;
            if (!InitializeAppWorldService()) return false;
            if (!InitializeApplicationSettingProvider()) return false;
            return true;
        }

        private bool InitializeMultiUserService()
        {
            // The explicit cast to the concrete class throws InvalidCastException when the
            // returned service is a different implementation. A null result passes through the
            // cast and is caught below.
            MultiUserService = (MultiUserService)CalnoDex.GetService<ICalriNiaMultiUserService>();

            if (MultiUserService == null)
            {
                Debug.LogError("Couldn't get MultiUserService!");
                return false;
            }

            return true;
        }

        private bool InitializeManipulationService()
        {
            ManipulationService = CalnoDex.GetService<ICalriNiaManipulationService>();

            if (ManipulationService == null)
            {
                Debug.LogError("Couldn't get ManipulationService!");
                return false;
            }

            // The profile must be an CalriNiaManipulationServiceConfiguration or the cast throws.
            // The localized wrapper built from it backs LocalizedToolConfigs,
            // MultipleObjectBehaviorTypes and the Get...FromConfig getters.
            ServiceConfig =
                (CalriNiaManipulationServiceConfiguration)ManipulationService.ServiceConfiguration
                    .ConfigurationProfile;
            LocalizedServiceConfig = new LocalizedCalriNiaManipulationServiceConfiguration(ServiceConfig);
            return true;
        }

        private bool InitializeInputHandlers()
        {
            var inputHandlerList = InputHandlerProvider
                .GetInputHandlers<ICalriNiaInteractionPointerInputHandler>();

            // The property pattern rejects both a null list and an empty one.
            if (inputHandlerList is not { Count: > 0 })
            {
                Debug.LogError("Could not get any input handlers!");
                return false;
            }

            InputHandlers = inputHandlerList.ToArray();
            return true;
        }

        private bool InitializeHierarchyService()
        {
            HierarchyService = CalnoDex.GetService<IHierarchyService>();

            if (HierarchyService == null)
            {
                Debug.LogError("Could not get HierarchyService");
                return false;
            }

            return true;
        }

        private bool InitializeNotificationService()
        {
            NotificationService = CalnoDex.NotificationService;

            if (NotificationService == null)
            {
                Debug.LogError("Couldn't get NotificationService!");
                return false;
            }

            return true;
        }

        private bool InitializeAppWorldService()
        {
            // Unlike the other steps, this one logs nothing on failure. AppWorldService is a live
            // read from CalnoDex, so there is no field to assign.
            if (AppWorldService == null)
            {
                return false;
            }

            return true;
        }

        private bool InitializeApplicationSettingProvider()
        {
            SettingsProvider = CalnoDex.ApplicationSettingsProvider;

            if (SettingsProvider == null)
            {
                Debug.LogError("Couldn't get ApplicationSettingsProvider!");
                return false;
            }

            return true;
        }
    }
}
