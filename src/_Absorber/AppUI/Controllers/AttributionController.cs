/*
 * Copies the attribution data stream into an Attribution UI element. OnSerialize stores the
 * element and, when the element's dataSource is an AttributionIconLookup, the icon lookup. Bind
 * subscribes to the ATTRIBUTION stream, Unbind removes the same handler, and each list received
 * sets the element's image and label. Updates that arrive before OnSerialize has stored an element
 * change nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Tiles.Texture;
using _Absorber.Core.Singleton;
using _Absorber.AppUI.Builder.Elements.Attribution;
using Doozy.Runtime.Signals;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Plugins.Doozy.Runtime.SignalUtility;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Controllers
{
    [AbsLog]
    [UsedImplicitly]
    public class AttributionController : IUlinkController
    {
        public bool RuntimeOnly => false;

        private AttributionIconLookup _lookup;
        private Attribution _attributionElement;


        public void OnSerialize(VisualElement element)
        {
            // Elements of any other type leave both stored fields as they were.
            if (element is not Attribution attribution)
                return;

            _attributionElement = attribution;

            // If the dataSource is not a lookup, any lookup stored by an earlier call is kept.
            if (element.dataSource is AttributionIconLookup lookup)
                _lookup = lookup;
        }

        public void Bind() => _attributionSet.DataReceived += OnAttributionChanged;

        public void Unbind() => _attributionSet.DataReceived -= OnAttributionChanged;
        
        /// <summary>
        /// Created as a field initializer, so Bind and Unbind always have a processor to subscribe
        /// to.
        /// </summary>
        private readonly SignalProcessor<StreamId.DataStream, List<AttributionData>> _attributionSet = new(StreamId.DataStream.ATTRIBUTION);

        void OnAttributionChanged(List<AttributionData> attributions)
        {
            // Attribution updates that arrive before the element has been serialized are dropped.
            if (_attributionElement == null)
                return;

            // The first non-null entry supplies the icon and decides whether a label is shown at
            // all.
            var latest = attributions.FirstOrDefault(attribution => attribution != null);
            // Joins the non-empty contributor strings with ", ", skipping nulls and empties; for
            // example ["A", null, "B"] gives "A, B".
            var contributors = attributions
                .Select(attribution => attribution?.Contributors.ToString())
                .Aggregate(string.Empty, (a, b) => !string.IsNullOrEmpty(a) ? !string.IsNullOrEmpty(b) ? a + ", " + b : a : b);

            // Without a lookup, the image is set to null.
            _attributionElement.AttributionImage = _lookup?.GetIcon(latest?.Icon ?? default);
            // The label appears only when the list has a non-null entry; for example, [null, X]
            // shows X's contributors, while an all-null list shows the empty default.
            _attributionElement.AttributionText = latest != null
                ? Locale_Labels.Attribution.WithArguments(contributors)
                : Locale_Defaults.Empty;
        }

        // Initialization methods
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // The logger is swapped only if one was already created, so a logger from an earlier
            // play session is not reused.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<AttributionController>());
            }
        }

        /// <summary>
        /// No logger is created until Logger is first read.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<AttributionController>());
        private static ILogger Logger => _loggerLazy.Value;
    }
}
