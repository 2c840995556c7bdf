/*
 * Builds the Layers side panel. It checks that the root is a VisualPanel with a localized header,
 * sets the title and footer height, and fills a growing ScrollView with the output of each
 * configured tree element builder, in list order. One builder that throws is logged and skipped,
 * and the rest still appear.
 */
using System;
using System.Collections.Generic;
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Builder.Elements.Panel;
using _Absorber.AppUI.UIBuilder._Abstract;
using _Absorber.AppUI.Utility;
using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Utility.EditorUtilities.SerializeInterface;
using Doozy.Runtime.UIElements.Extensions;
using Microsoft.Extensions.Logging;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UIElements;
using ZLogger;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.AppUI.UIBuilder.MainView
{
    [AbsLog]
    [CreateAssetMenu(fileName = "newLayers", menuName = "UIBuilder/Layers")]
    public class LayersUIBuilder : UIPanelControllerBuilder<LocalizedLabel, VisualElement>
    {
        /// <summary>
        /// The logger is created on first use through Lazy and shared by all instances of this
        /// builder.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy =
            new(ZLog.GetLogger<LayersUIBuilder>);

        private static ILogger Logger => _loggerLazy.Value;

        [SerializeField] private LocalizedString layersTitleText;

        // Tree element builders for data tree functionality
        [SerializeField] private List<InterfaceReference<IUIElementBuilder>> treeElementBuilders;

        /// <summary>
        /// Runs at subsystem registration, before the first scene loads. If a logger was already
        /// created, the Lazy is replaced so the next access gets a fresh logger and does not keep
        /// one left over from an earlier play session.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new(ZLog.GetLogger<LayersUIBuilder>);
        }

        protected override void ModifyElement(VisualElement root)
        {
            // The base class must supply this exact panel type; any other root throws before any
            // content is added.
            if (root is not VisualPanel<LocalizedLabel, VisualElement> visualPanel)
                throw new MissingVisualElement("Panel Missing");

            // Add title label

            visualPanel.AddClass(Style_AbsDesign.AbsPaddingSmall);
            visualPanel.Header.LocalizedText = layersTitleText;
            // Reserves at least 60 pixels for the footer even though this builder puts nothing in
            // it.
            visualPanel.Footer.SetStyleMinHeight(60);

            var scrollView = new ScrollView().FlexGrow();

            // Build tree elements from the configured builders
            foreach (var debugElementBuilder in treeElementBuilders)
            {
                // A failure in one entry, including a null Value, is caught per item, so one bad
                // builder does not stop the panel from being built.
                try
                {
                    var builtElement = debugElementBuilder.Value.Build();
                    scrollView.Add(builtElement);
                }
                catch (Exception e)
                {
                    Logger.ZLogError($"{e}");
                }
            }

            visualPanel.Body.AddChildren(scrollView);
        }
    }
}
