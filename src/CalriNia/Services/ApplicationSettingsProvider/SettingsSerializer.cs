/*
 * Converts a category settings container to and from a small XML document whose root is named
 * after the category and holds one child element per setting key. Each child carries a Type
 * attribute naming the SettingsValueTypes member and a Value attribute holding the text.
 * SerializeSettings writes from SettingsRaw, while DeserializeSettings walks the container's own
 * keys, reads the matching elements and pushes parsed values back through TrySetSettingsValue, so
 * the same container is both source and target. The string-to-vector helpers undo the
 * parenthesised, comma-separated text that vector and quaternion values are written as.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using CalriNia.VeldeLin.Utilities;
using UnityEngine;

namespace CalriNia.Services.ApplicationSettingsProvider
{
    /// <summary>
    /// Class containing static functions to serialize and deserialize settings. The settings container inherits from <see cref="ISettingsContainer"/>.
    /// </summary>
    public static class SettingsSerializer
    {
        /// <summary>
        /// Serializes a given <see cref="ICategorySettingsContainer"/> into a XML-string.
        /// </summary>
        /// <param name="container"> The settings container to serialize.</param>
        /// <returns>XML-Document as string.</returns>
        public static string SerializeSettings(ICategorySettingsContainer container)
        {
            // Collects one element per saved setting; items skipped below simply leave no element
            // behind.
            List<XElement> settingsElements = new List<XElement>();

            foreach (KeyValuePair<string, ISettingsItem> setting in container.SettingsRaw)
            {
                XAttribute valueElement = null;

                // Items with a null value or not marked for the save file are left out, so a later
                // load finds no element for them and leaves those settings untouched in the
                // container.
                if ( setting.Value.Value == null || !setting.Value.IsIncludedInSaveFile )
                    continue;

                // Each case casts the boxed value to the type its tag promises; a value whose
                // runtime type does not match the tag makes the cast throw InvalidCastException
                // and aborts the whole serialization.
                switch (setting.Value.SettingValueTypes)
                {
                    case SettingsValueTypes.Bool:
                        // XAttribute formats bool, float and int values through XmlConvert, which
                        // ignores the device culture (for example true, 0.5, 42), matching the
                        // invariant parsing used on load.
                        valueElement = new XAttribute("Value", (bool)setting.Value.Value);
                        break;
                    case SettingsValueTypes.RadioListBool:
                        valueElement = new XAttribute("Value", (bool)setting.Value.Value);
                        break;
                    case SettingsValueTypes.Float:
                        valueElement = new XAttribute("Value", (float)setting.Value.Value);
                        break;
                    case SettingsValueTypes.Enumeration:
                    case SettingsValueTypes.Int:
                        valueElement = new XAttribute("Value", (int)setting.Value.Value);
                        break;
                    case SettingsValueTypes.RadioListInt:
                        valueElement = new XAttribute("Value", (int)setting.Value.Value);
                        break;
                    case SettingsValueTypes.Quaternion:
                        // Unity's formatted ToString writes the components in parentheses
                        // separated by commas, e.g. (0.0000000, 0.0000000, 0.0000000, 1.0000000)
                        // for the identity rotation, which StringToQuaternion strips and splits.
                        valueElement = new XAttribute("Value",
                            ((Quaternion)setting.Value.Value).ToString("0.0000000"));
                        break;
                    case SettingsValueTypes.Vector2:
                        valueElement = new XAttribute("Value",
                            ((Vector2)setting.Value.Value).ToString("0.0000000"));
                        break;
                    case SettingsValueTypes.Vector3:
                        valueElement = new XAttribute("Value",
                            ((Vector3)setting.Value.Value).ToString("0.0000000"));
                        break;
                    case SettingsValueTypes.RangeFloat:
                        // Range values use the same format string and are read back through
                        // StringToVector3, so the round trip depends on this text splitting into
                        // at least three comma-separated numbers.
                        valueElement = new XAttribute("Value",
                            ((CalriNia.VeldeLin.Utilities.TypeUtils.RangeFloat)setting.Value.Value).ToString("0.0000000"));
                        break;
                    case SettingsValueTypes.RangeInt:
                        valueElement = new XAttribute("Value",
                            ((CalriNia.VeldeLin.Utilities.TypeUtils.RangeInt)setting.Value.Value).ToString("0.0000000"));
                        break;
                    // Nothing is written as a string just like String, but the load side skips
                    // Nothing elements, so such values are saved yet never restored.
                    case SettingsValueTypes.Nothing:
                    case SettingsValueTypes.String:
                        valueElement = new XAttribute("Value", (string)setting.Value.Value);
                        break;
                    case SettingsValueTypes.MultiToggle:
                        valueElement = new XAttribute("Value", ((MultiToggle)setting.Value.Value).ToString());
                        break;
                    case SettingsValueTypes.MultiEnumeration:
                        valueElement = new XAttribute("Value", ((MultiEnum)setting.Value.Value).ToString());
                        break;
                    case SettingsValueTypes.DateTime:
                        // DateTime values are stored and restored as plain strings; no date
                        // parsing happens in either direction.
                        valueElement = new XAttribute("Value", (String)setting.Value.Value);
                        break;
                    default:
                        // valueElement stays null here, so no element is written for this setting.
                        Debug.LogWarning(setting.Value.SettingValueTypes + " not supported " );
                        break;
                }

                if (valueElement != null)
                {
                    // The setting key becomes the element name, so a key that is not a valid XML
                    // name makes the XName conversion throw; the Type attribute holds the enum
                    // member name that Enum.Parse reads back on load.
                    settingsElements.Add(new XElement(setting.Key,
                        new XAttribute("Type", setting.Value.SettingValueTypes),
                        valueElement
                    ));
                }
            }

            // The root element is named after the category, and XElement.ToString returns indented
            // XML without an XML declaration.
            return new XElement(container.Category, 
                                settingsElements.ToArray()
                                ).ToString();
        }

        /// <summary>
        /// Deserializes settings from a XML-String and applies it to a <see cref="ICategorySettingsContainer"/> object.
        /// </summary>
        /// <param name="container"> The settings container to apply the settings to.</param>
        /// <param name="xmlString">The XML-document to deserialize from.</param>
        /// <returns>The updated <see cref="ICategorySettingsContainer"/>.</returns>
        public static ICategorySettingsContainer DeserializeSettings(ICategorySettingsContainer container, string xmlString)
        {
            XElement root;
            // DTD declarations in the input are skipped and no external resources are resolved;
            // malformed XML makes XElement.Load throw before the container is changed.
            XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            using (XmlReader reader = XmlReader.Create(new StringReader(xmlString), readerSettings))
            {
                root = XElement.Load(reader);
            }

            // Iterating the container's keys rather than the XML means elements for unknown keys
            // are ignored; if a key appears twice in the XML, Element returns the first match.
            foreach (string settingKey in container.GetSettingKeys())
            {
                XElement settingValue = root.Element(settingKey);

                // If an element is missing, there is nothing to do.
                if (settingValue == null)
                    continue;

                // A present element without a Type attribute makes type null and the next
                // statement throw, an unknown type name makes Enum.Parse throw ArgumentException,
                // and a missing Value attribute throws in most cases below, each stopping the load
                // with earlier settings already applied.
                XAttribute type = settingValue.Attribute("Type");
                XAttribute value = settingValue.Attribute("Value");

                SettingsValueTypes valueType =
                    (SettingsValueTypes)Enum.Parse(typeof(SettingsValueTypes), type.Value);
                switch (valueType)
                {
                    // Nothing carries no value to restore.
                    case SettingsValueTypes.Nothing:break;
                    case SettingsValueTypes.Bool:
                        bool boolValue = bool.Parse(value.Value);
                        // The bool returned by TrySetSettingsValue is not checked anywhere in this
                        // switch, so a value the container rejects is dropped without notice here.
                        container.TrySetSettingsValue(settingKey, boolValue);
                        break;

                    case SettingsValueTypes.RadioListBool:
                        bool radioListBoolValue = bool.Parse(value.Value);
                        container.TrySetSettingsValue(settingKey, radioListBoolValue);
                        break;

                    case SettingsValueTypes.Enumeration:
                    case SettingsValueTypes.Int:
                        // Text such as 1.5 throws FormatException and a number beyond the int
                        // range throws OverflowException.
                        int intValue = int.Parse(value.Value, CultureInfo.InvariantCulture);
                        container.TrySetSettingsValue(settingKey, intValue);
                        break;

                        case SettingsValueTypes.RadioListInt:
                        int radioListIntValue = int.Parse(value.Value, CultureInfo.InvariantCulture);
                        container.TrySetSettingsValue(settingKey, radioListIntValue);
                        break;

                    case SettingsValueTypes.Float:
                        // Invariant parsing matches the XmlConvert text written on save, so 0.5
                        // reads back as 0.5 whatever the device culture.
                        float floatValue = float.Parse(value.Value, CultureInfo.InvariantCulture);
                        container.TrySetSettingsValue(settingKey, floatValue);
                        break;

                    case SettingsValueTypes.Quaternion:
                        Quaternion rotationValue = StringToQuaternion(value.Value);
                        container.TrySetSettingsValue(settingKey, rotationValue);
                        break;

                    case SettingsValueTypes.Vector3:
                        Vector3 posValue = StringToVector3(value.Value);
                        container.TrySetSettingsValue(settingKey, posValue);
                        break;

                    case SettingsValueTypes.Vector2:
                        Vector2 scaleValue = StringToVector2(value.Value);
                        container.TrySetSettingsValue(settingKey, scaleValue);
                        break;

                    case SettingsValueTypes.RangeFloat:
                        // Assigning the Vector3 result to the range types relies on a conversion
                        // from Vector3 to them that the language must find; the text needs at
                        // least three comma-separated numbers.
                        CalriNia.VeldeLin.Utilities.TypeUtils.RangeFloat rangeFloatValue = StringToVector3(value.Value);
                        container.TrySetSettingsValue(settingKey, rangeFloatValue);
                        break;

                    case SettingsValueTypes.RangeInt:
                        CalriNia.VeldeLin.Utilities.TypeUtils.RangeInt rangeIntValue = StringToVector3(value.Value);
                        container.TrySetSettingsValue(settingKey, rangeIntValue);
                        break;

                    case SettingsValueTypes.String:
                        string stringValue = value.Value;
                        container.TrySetSettingsValue(settingKey, stringValue);
                        break;

                    case SettingsValueTypes.MultiToggle:
                        // Text that MultiToggle cannot parse skips this key via continue, keeping
                        // the container's current value; MultiEnumeration below behaves the same
                        // way.
                        if (!MultiToggle.TryParse(value.Value, out MultiToggle multiToggleValue))
                            continue;
                        container.TrySetSettingsValue(settingKey, multiToggleValue);
                        break;

                    case SettingsValueTypes.MultiEnumeration:
                        if (!MultiEnum.TryParse(value.Value, out MultiEnum multiEnum))
                            continue;
                        container.TrySetSettingsValue(settingKey, multiEnum);
                        break;

                    case SettingsValueTypes.DateTime:
                        string dateTime = value.Value;
                        container.TrySetSettingsValue(settingKey, dateTime);
                        break;

                    default:
                        Debug.LogWarning(string.Format("{0} not supported.", valueType));
                        break;
                }
            }

            // Returns the same instance that was passed in, now updated in place.
            return container;
        }
        
        /// <summary>
        /// Converts a string to a Quaternion value. The string value must be delimited with a comma.
        /// </summary>
        /// <param name="input">The string to convert to a Quaternion.</param>
        public static Quaternion StringToQuaternion(string input)
        {
            // Parentheses are stripped only when both ends have one, so (1, 2, 3, 4) and 1, 2, 3,
            // 4 parse alike; float.Parse accepts the space after each comma.
            if (input.StartsWith("(") && input.EndsWith(")"))
            {
                input = input.Substring(1, input.Length - 2);
            }

            // Fewer than four parts throws IndexOutOfRangeException and extra parts are ignored;
            // components are taken in x, y, z, w order.
            string[] sArray = input.Split(',');
            return new Quaternion(float.Parse(sArray[0], CultureInfo.InvariantCulture),
                float.Parse(sArray[1], CultureInfo.InvariantCulture),
                float.Parse(sArray[2], CultureInfo.InvariantCulture),
                float.Parse(sArray[3], CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Converts a string to a list. The list values must be delimited with a comma.
        /// </summary>
        /// <param name="input">The string to convert to a list.</param>
        public static List<int> StringToList(string input)
        {
            if (input.StartsWith("(") && input.EndsWith(")"))
            {
                input = input.Substring(1, input.Length - 2);
            }

            // An empty input or () leaves one empty part, which int.Parse rejects with
            // FormatException; (3,1,4) yields the list 3, 1, 4.
            string[] sArray = input.Split(',');
            List<int> intList = new List<int>();
            foreach (string s in sArray)
            {
                int number = int.Parse(s, CultureInfo.InvariantCulture);
                intList.Add(number);
            }

            return intList;
        }

        /// <summary>
        /// Converts a string to a Vector3 value. The string value must be delimited with a comma.
        /// </summary>
        /// <param name="input">The string to convert to a Vector3.</param>
        public static Vector3 StringToVector3(string input)
        {
            if (input.StartsWith("(") && input.EndsWith(")"))
            {
                input = input.Substring(1, input.Length - 2);
            }

            string[] sArray = input.Split(',');
            // Needs at least three parts and ignores any beyond; (1.5, 2, 0) gives x 1.5, y 2 and
            // z 0.
            return new Vector3(float.Parse(sArray[0], CultureInfo.InvariantCulture),
                float.Parse(sArray[1], CultureInfo.InvariantCulture),
                float.Parse(sArray[2], CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Converts a string to a Vector2 value. The string value must be delimited with a comma.
        /// </summary>
        /// <param name="input">The string to convert to a Vector2.</param>
        public static Vector2 StringToVector2(string input)
        {
            if (input.StartsWith("(") && input.EndsWith(")"))
            {
                input = input.Substring(1, input.Length - 2);
            }

            string[] sArray = input.Split(',');
            // Needs at least two parts; with a three-part string such as (1, 2, 3) the third value
            // is dropped.
            return new Vector2(float.Parse(sArray[0], CultureInfo.InvariantCulture),
                float.Parse(sArray[1], CultureInfo.InvariantCulture));
        }
    }
}
