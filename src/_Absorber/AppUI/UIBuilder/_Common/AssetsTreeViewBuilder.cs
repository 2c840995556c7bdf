using System;
using System.Diagnostics.CodeAnalysis;
using _Absorber.AppUI.UIBuilder._Abstract;
using _Absorber.AppUI.UIBuilder._Common.Utils;
using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using _Absorber.Core.Extensions.Logging;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.UIBuilder._Common
{
    [CreateAssetMenu(fileName = "newAssetsTreeViewBuilder", menuName = "UIBuilder/Common/AssetsTreeViewBuilder")]
    [AbsLog]
    [SuppressMessage("ReSharper", "AbsLog001")]
    public class AssetsTreeViewBuilder : UIControllerBuilder
    {
        /// <summary>
        /// We use lazy logger to support registering callbacks on load before Logger has been initialized.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<AssetsTreeViewBuilder>());

        /// <summary>
        /// Resolved on first use so that callbacks registered during load do not touch the logger
        /// before it exists.
        /// </summary>
        private static ILogger Logger => _loggerLazy.Value;
        
        protected override IUlinkController? CreateController() => new TestTreeViewController();

        /// <summary>
        /// Dynamic height lets rows differ in height instead of sharing one fixed row height.
        /// </summary>
        protected override VisualElement CreateElement() => new TreeView()
        {
            virtualizationMethod = CollectionVirtualizationMethod.DynamicHeight
        };

        protected override void ModifyElement(VisualElement root)
        {
            base.ModifyElement(root);

            // Q finds the root itself when it is the tree view, so this grows the created tree to
            // fill its parent.
            root.Q<TreeView>().FlexGrow(1f);
        }
        
        /// <summary>
        /// Refresh logger reference to the new instance after being reloaded on startup.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Re-create the lazy logger to ensure it refresh logger reference.
            if (_loggerLazy.IsValueCreated)
            {
                // Only an already created logger is replaced, so the next access picks up the
                // reloaded logger instance.
                _loggerLazy = new(() => ZLog.GetLogger<AssetsTreeViewBuilder>());
            }
        }
    }
}
