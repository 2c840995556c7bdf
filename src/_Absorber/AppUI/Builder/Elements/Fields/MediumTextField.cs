/*
 * Multi-line text field using the medium field style and paragraph text, limited to 256
 * characters, with a vertical scrollbar shown only when needed. isDelayed makes the value commit
 * when editing ends rather than on each keystroke. A static logger is created lazily and reset at
 * subsystem registration.
 */
using System;
using _Absorber.AppUI.Builder.Elements.Fields;
using _Absorber.AppUI.Utility;
using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using _Absorber.Core.Extensions.Logging;
using ZLogger;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using UnityEngine;
using UnityEngine.Localization.SmartFormat.PersistentVariables;
using UnityEngine.UIElements;
using DropdownField = UnityEngine.UIElements.DropdownField;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.AppUI.Builder.Elements.Fields
{
    using _Absorber.AppUI.Builder.Elements.Locale;

    [AbsLog]
    [UxmlElement]
    [UsedImplicitly]
    public class MediumTextField : LocalizedTextField
    {
        /// <summary>
        /// The logger is created on first access through the lazy holder.
        /// </summary>
        static                       ILogger                   Logger     => _loggerLazy.Value;
        static                       Lazy<ILogger>             _loggerLazy = new(() => ZLog.GetLogger<MediumTextField>());

        public MediumTextField()
        {
            this.AddClass(Style_Field.Medium);

            ControlElement.AddClass(Style_Text.Paragraph);

            maxLength                 = 256;
            isDelayed                 = true;
            multiline                 = true;
            verticalScrollerVisibility = ScrollerVisibility.Auto;
        }

        /// <summary>
        /// Runs at subsystem registration, before scene load. Static fields can survive between
        /// play sessions when the domain is not reloaded, so a logger from an earlier session is
        /// discarded here.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            // Replaced only if a logger was already created.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<MediumTextField>());
            }
        }

        [Serializable]
        [AbsLog]
        [UsedImplicitly]
        public new class UxmlSerializedData : LocalizedTextField.UxmlSerializedData
        {
            /// <summary>
            /// Instances created from UXML get the same styling and limits as those made in code.
            /// </summary>
            public override object CreateInstance() => new MediumTextField();
        }
    }
}
