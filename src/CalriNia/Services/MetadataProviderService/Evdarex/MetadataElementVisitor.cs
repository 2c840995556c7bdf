/*
 * Walks one scene-graph subtree and gathers the property tables of named assemblies, parts,
 * generic elements and instance targets into a dictionary keyed by (uuid, name). Each enter and
 * Apply call checks the name and then passes the element to ExplorePropertyTable. That method runs
 * a MetadataPropertyVisitor over the table and stores the result. Fields track the assembly,
 * instance and element being visited and are reset on leave. When a (uuid, name) key repeats, the
 * first property set stays and the new one is compared against it so that differences can be
 * logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using evdarex;
using UnityEngine;

namespace CalriNia.Services.MetadataProviderService.Evdarex
{
    public class MetadataElementVisitor : ModelData_Model.CombinedElementVisitor
    {
        private bool _enableLogging;
        /// <summary>
        /// The first stored property set wins for each (uuid, name). Entries with the same uuid but
        /// a different name are kept as separate entries.
        /// </summary>
        private Dictionary<(Guid, string), Dictionary<string, MetadataValue>> _extractedPropertiesOfInstances = new();
        private string _currentAssemblyName = string.Empty;
        private string _currentInstanceName = string.Empty;
        private string _currentElementName = string.Empty;
        /// <summary>
        /// Set from the element being explored; Guid.Empty means no element is current.
        /// </summary>
        private Guid _currentUuid = Guid.Empty;
        
        public MetadataElementVisitor(bool enableVerboseLogging)
        {
            _enableLogging = enableVerboseLogging;
        }

        /// <summary>
        /// Dictionary that maps an Element's uuid & name (as key) to its whole set of Metadata (as MetadataValue in Dictionary with property name as key..)
        /// </summary>
        public IReadOnlyDictionary<(Guid, string), Dictionary<string, MetadataValue>> ExtractedPropertiesOfInstances => _extractedPropertiesOfInstances;

        public override void Apply(ModelData_Part thePart)
        {
            // Interpolating the name turns a null result into an empty string, so one
            // IsNullOrEmpty check covers both cases; every enter method uses the same pattern.
            if (string.IsNullOrEmpty(@$"{thePart.Name()}"))
            {
                if (_enableLogging)
                {
                    Debug.LogError($"[{nameof(MetadataElementVisitor)}] Empty part name found. Skipping this part..");
                }

                return;
            }

            ExplorePropertyTable(thePart);
        }

        private void ExplorePropertyTable(ModelData_SceneGraphElement sceneGraphElement)
        {
            // The null-conditional call lets callers pass a missing instance reference. A null or
            // empty table stores nothing and is logged only in verbose mode.
            ModelData_PropertyTable propertyTable = sceneGraphElement?.Properties();

            if (propertyTable == null || propertyTable.IsEmpty())
            {
                if (_enableLogging)
                {
                    Debug.Log($"[{nameof(MetadataElementVisitor)}] Property Table of \"{_currentElementName}\" is empty..");
                }
                
                return;
            }
            
            MetadataPropertyVisitor propertyVisitor = new();
            
            propertyTable.Accept(propertyVisitor);

            Dictionary<string, MetadataValue> extractedProperties = propertyVisitor.Properties;
                
            // Uuid and name are read only after the table has been visited and found non-empty, so
            // elements without properties do not update these fields.
            _currentUuid = sceneGraphElement.Uuid();
            _currentElementName = $"{sceneGraphElement.Name()}";

            // An element without a usable Guid is rejected with an error whatever the logging flag
            // says, since the Guid becomes the key downstream.
            if (_currentUuid == default || _currentUuid == Guid.Empty)
            {
                Debug.LogError($"[{nameof(MetadataElementVisitor)}] No valid Guid for Element: {_currentElementName}.\nSkipping this Element..");
                return;
            }

            // A new key stores the property visitor's dictionary as it is, and the method ends
            // here.
            if (_extractedPropertiesOfInstances.TryAdd((_currentUuid, _currentElementName), extractedProperties))
            {
                return;
            }

            // a wild Element with the same uuid appeared! find out what to do with it...
            _extractedPropertiesOfInstances.TryGetValue((_currentUuid, _currentElementName), out Dictionary<string, MetadataValue> alreadyExistingPropertiesOfElement);
            // Maps each differing property name to a pair of (stored value, new value). A property
            // missing from the stored set shows "UNDEFINED" as its stored value. Only keys from
            // the new set are checked, so properties present only in the stored set are not
            // reported.
            Dictionary<string, (string, string)> propertiesThatDiffer = new();

            // search for differences and notify the details!
            foreach (KeyValuePair<string, MetadataValue> extractedPropertyKeyValuePair in extractedProperties)
            {
                if (!alreadyExistingPropertiesOfElement.ContainsKey(extractedPropertyKeyValuePair.Key))
                {
                    propertiesThatDiffer.Add(extractedPropertyKeyValuePair.Key, ("UNDEFINED", extractedPropertyKeyValuePair.Value.Name));
                    continue;
                }
                
                // Values are compared with MetadataValue.Equals, so what counts as different
                // depends on that type's equality.
                if (!alreadyExistingPropertiesOfElement[extractedPropertyKeyValuePair.Key].Equals(extractedPropertyKeyValuePair.Value))
                {
                    propertiesThatDiffer.Add(extractedPropertyKeyValuePair.Key, (alreadyExistingPropertiesOfElement[extractedPropertyKeyValuePair.Key].Name, extractedPropertyKeyValuePair.Value.Name));
                }
            }
                
            if (propertiesThatDiffer.Any())
            {                    
                string propMessage = string.Empty;
                    
                // Builds one line per difference using Unity rich-text bold tags, with no newline
                // after the last one; two differences give two lines joined by a single newline.
                for (int i = 0; i < propertiesThatDiffer.Count; i++)
                {
                    var keyValuePair = propertiesThatDiffer.ElementAt(i);
                    propMessage += $"<b>Key:</b> {keyValuePair.Key} |---| <b>Values</b>: {keyValuePair.Value.Item1} | {keyValuePair.Value.Item2} {(i == propertiesThatDiffer.Count - 1 ? "" : "\n")}";
                }
                
                Debug.LogError($"[{nameof(MetadataElementVisitor)}] Could not add \"{_currentElementName}\" as there is already an element with an identical Uuid BUT with differing properties:\n" + propMessage);
                
                return;
            }

            // An identical duplicate is not treated as an error and is only reported as a warning
            // in verbose mode.
            if (_enableLogging)
            {
                Debug.LogWarning($"[{nameof(MetadataElementVisitor)}] Could not add \"{_currentElementName}\" as there is already an element with an identical Uuid and the same properties..");
            }
        }

        #region Visit Enter
        /// <summary>
        /// An unnamed assembly still returns true, unlike the instance and element overloads, which
        /// return false. Its properties are not explored and the current assembly name stays
        /// unchanged.
        /// </summary>
        public override bool VisitEnter(ModelData_Assembly assembly)
        {
            string name = @$"{assembly.Name()}";

            if(string.IsNullOrEmpty(name))
            {
                if (_enableLogging)
                {
                    Debug.LogError($"[{nameof(MetadataElementVisitor)}] Empty assembly name found. Skipping this Assembly..");
                }
                return true;
            }
            
            _currentAssemblyName = name;

            ExplorePropertyTable(assembly);

            if (_enableLogging)
            {
                Debug.Log($"[{nameof(MetadataElementVisitor)}] Entering assembly: {assembly.Name()}");
            }

            return true;
        }

        /// <summary>
        /// Clears the assembly name only if one was set on enter.
        /// </summary>
        public override void VisitLeave(ModelData_Assembly assembly)
        {
            if (string.IsNullOrEmpty(_currentAssemblyName))
            {
                return;
            }

            _currentAssemblyName = string.Empty;
            
            if (_enableLogging)
            {
                Debug.Log($"[{nameof(MetadataElementVisitor)}] Leaving assembly: {assembly.Name()}");
            }
        }

        /// <summary>
        /// Falls back to the referenced element's name when the instance itself is unnamed. If both
        /// names are empty, the method returns false.
        /// </summary>
        public override bool VisitEnter(ModelData_Instance instance)
        {
            string name = @$"{instance.Name()}";
            
            if(string.IsNullOrEmpty(name))
            {
                name = $"{instance.Reference()?.Name()}";
            }
            
            if(string.IsNullOrEmpty(name))
            {
                if (_enableLogging)
                {
                    Debug.LogError($"[{nameof(MetadataElementVisitor)}] Empty instance name found. Skipping this Instance..");
                }
                return false;
            }
            
            _currentInstanceName = name;

            if (_enableLogging)
            {
                Debug.Log($"[{nameof(MetadataElementVisitor)}] Entering instance: {_currentInstanceName}");
            }

            if (instance.Reference() == null && _enableLogging)
            {
                Debug.LogWarning($"[{nameof(MetadataElementVisitor)}] Instance \"{_currentInstanceName}\" does not seem to contain any data..");
            }
            
            // Properties come from the referenced element, not the instance, so the stored uuid
            // and name are the reference's. A null reference ends inside ExplorePropertyTable
            // without storing anything.
            ExplorePropertyTable(instance.Reference());

            return true;
        }

        /// <summary>
        /// Always resets the current uuid, but clears the instance name only while an assembly name
        /// is set.
        /// </summary>
        public override void VisitLeave(ModelData_Instance instance)
        {
            _currentUuid = Guid.Empty;
            
            if (string.IsNullOrEmpty(_currentAssemblyName))
            {
                return;
            }

            _currentInstanceName = string.Empty;

            if (_enableLogging)
            {
                Debug.Log($"[{nameof(MetadataElementVisitor)}] Leaving instance: {instance.Name()}");
            }
        }

        /// <summary>
        /// Generic elements are handled like parts, except that an empty name makes this method
        /// return false.
        /// </summary>
        public override bool VisitEnter(ModelData_SceneGraphElement sceneGraphElement)
        {
            if (_enableLogging)
            {
                Debug.Log($"[{nameof(MetadataElementVisitor)}] Entering element: {sceneGraphElement.Name()}");    
            }

            if (string.IsNullOrEmpty(@$"{sceneGraphElement.Name()}"))
            {
                if (_enableLogging)
                {
                    Debug.LogError($"[{nameof(MetadataElementVisitor)}] Empty element name found. Skipping this Element..");
                }
                return false;
            }
            
            ExplorePropertyTable(sceneGraphElement);

            return true;
        }
        #endregion Visit Enter

        /// <summary>
        /// Converts the delivered Dictionary to a string
        /// Format:
        /// Key: {Key} --- Value: {Value}
        /// </summary>
        private string ConvertToString<TKey, T>(Dictionary<TKey, T> dictionary, string delimiter = ", ")
        {
            if (dictionary == null || !dictionary.Any())
            {
                Debug.LogWarning($"[{nameof(MetadataElementVisitor)}] Cannot convert an empty Dictionary to a String..");
                return string.Empty;
            }
            
            string keyValuesAsString = string.Empty;
            
            for (int i = 0; i < dictionary.Count; i++)
            {
                var keyValuePair = dictionary.ElementAt(i);
                keyValuesAsString += @$"<b>Key:</b> {keyValuePair.Key} --- <b>Value</b>: {keyValuePair}{(i == dictionary.Count - 1 ? "" : $"{delimiter}")} ";
            }

            return keyValuesAsString;
        }
    }
}
