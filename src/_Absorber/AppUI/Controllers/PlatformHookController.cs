/*
 * Base for controllers that run a platform-specific action when their root element is clicked.
 * OnSerialize stores the root, and Bind subscribes the click handler and takes PlatformFunctions
 * from the settings manager once that manager is built. Unbind reverses both, and subclasses
 * implement OnButtonClicked, where PlatformFunctions may be null.
 */
using _Absorber.Core.Singleton;
using _Absorber.AppUI.Utility;
using _Absorber.Core.Utility.Platform;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using Ulink.Runtime;
using UnityEngine.UIElements;


namespace _Absorber.AppUI.Controllers
{
    public abstract class PlatformHookController : IUlinkController
    {
        public bool RuntimeOnly { get; }
        
        protected IPlatformFunctions PlatformFunctions;
        
        private VisualElement _root;

        public void OnSerialize(VisualElement element)
        {
            _root = element ?? throw new MissingVisualElement("missing root element");
        }

        public void Bind()
        {
            _root?.RegisterCallback<ClickEvent>(OnButtonClicked);
            if (ApplicationSettingsManager.IsBuilt)
            {
                PlatformFunctions = ApplicationSettingsManager.Instance.PlatformFunctions;
            }
        }

        public void Unbind()
        {
            _root?.UnregisterCallback<ClickEvent>(OnButtonClicked);
            PlatformFunctions = null;
        }

        /// <summary>
        /// Injects platform functions directly, for example when the settings manager is not built.
        /// A later Bind with a built manager overwrites the value, and Unbind clears it.
        /// </summary>
        public void SetPlatformFunctions(IPlatformFunctions platformFunctions)
        {
            PlatformFunctions = platformFunctions;
        }

        protected abstract void OnButtonClicked(ClickEvent evt);
    }
}
