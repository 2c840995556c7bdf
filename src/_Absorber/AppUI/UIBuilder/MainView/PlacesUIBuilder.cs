/*
 * Builds the Places side panel. It checks that the root is a VisualPanel with a localized header,
 * sets the title and a small footer height, and fills a growing ScrollView with elements from each
 * configured tree element builder, in list order. An exception from one builder is logged and does
 * not stop the others.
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
    [CreateAssetMenu(fileName = "newPlaces", menuName = "UIBuilder/Places")]
    public class PlacesUIBuilder : UIPanelControllerBuilder<LocalizedLabel, VisualElement>
    {
        /// <summary>
        /// The logger is created lazily on first use and shared by every instance of this builder.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy =
            new(ZLog.GetLogger<PlacesUIBuilder>);

        private static ILogger Logger => _loggerLazy.Value;

        [SerializeField] private LocalizedString placesTitleText;

        // Tree element builders for data tree functionality
        [SerializeField] private List<InterfaceReference<IUIElementBuilder>> treeElementBuilders;

        /// <summary>
        /// Runs at subsystem registration, before the first scene load. Replacing an already
        /// created Lazy makes the next access fetch a new logger instead of reusing one from an
        /// earlier play session.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new(ZLog.GetLogger<PlacesUIBuilder>);
        }

        protected override void ModifyElement(VisualElement root)
        {
            // Any root that is not this exact panel type throws before the header, footer or body
            // are touched.
            if (root is not VisualPanel<LocalizedLabel, VisualElement> visualPanel)
                throw new MissingVisualElement("Panel Missing");

            // Add title label

            visualPanel.AddClass(Style_AbsDesign.AbsPaddingSmall);
            visualPanel.Header.LocalizedText = placesTitleText;
            // A 10 pixel footer minimum, compared with 60 in the Layers panel, leaves more height
            // for the list.
            visualPanel.Footer.SetStyleMinHeight(10);

            var scrollView = new ScrollView().FlexGrow();

            // Build tree elements from the configured builders
            foreach (var debugElementBuilder in treeElementBuilders)
            {
                // Each entry is built in its own try block, so a throwing builder or a null Value
                // is logged and left out of the list.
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
