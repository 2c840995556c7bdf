/*
 * Extracts property metadata from a model on a background task and returns it keyed by element
 * Guid. The model's elements are walked with an element iterator, and each one gets a fresh
 * MetadataElementVisitor that descends into it and collects property tables keyed by uuid and
 * name. Those entries are filtered, wrapped into MetadataProperties and merged into one
 * dictionary, where the first entry for a Guid wins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using evdarex;
using UnityEngine;

namespace CalriNia.Services.MetadataProviderService.Evdarex
{
    public class EvdarexMetadataParser
    {
        /// <summary>
        /// Property names containing any of these substrings are dropped, compared
        /// case-insensitively; a key named "SourceXML" would be skipped, for example.
        /// </summary>
        private static readonly string[] STRINGS_TO_DISCARD = new[] { "xml" };

        public static async Task<Dictionary<Guid, MetadataProperties>> TryParseMetadataAsync(ModelData_Model model, bool enableVerboseLogging)
        {
            // A null model yields an empty dictionary instead of null, so callers can iterate the
            // result without a check.
            if (model == null)
            {
                Debug.LogError("model Model cannot be null..");
                return new Dictionary<Guid, MetadataProperties>();
            }

            // Traversal and filtering run on a thread-pool thread through Task.Run, and the
            // awaiting caller resumes only after the whole model has been walked.
            return await Task.Run(() =>
            {
                Dictionary<Guid, MetadataProperties> extractedMetadata = new();

                ModelData_Model.ElementIterator theElementIterator = new(model);

                do
                {
                    ModelData_SceneGraphElement el = theElementIterator.Next();
                    // A new visitor for each iterated element means the visitor's own duplicate
                    // check only covers one element's subtree. Duplicates across elements are
                    // caught by the Guid-keyed TryAdd further down.
                    MetadataElementVisitor visitor = new(enableVerboseLogging);

                    el.Accept(visitor);

                    foreach (KeyValuePair<(Guid, string), Dictionary<string, MetadataValue>> keyValuePair in visitor.ExtractedPropertiesOfInstances)
                    {
                        Guid uuid = keyValuePair.Key.Item1;
                        string name = keyValuePair.Key.Item2;
                        Dictionary<string, MetadataValue> props = keyValuePair.Value;
                        // Properties get added by value instead of reference to the original Dictionary
                        Dictionary<string, MetadataProperty> filteredProperties = new();

                        // add filtering here...
                        foreach (KeyValuePair<string, MetadataValue> propertyKeyValuePair in props)
                        {
                            string propertyEntryName = propertyKeyValuePair.Key;

                            // there are certain strings we don't want to store in the Properties; skipp them!
                            if (STRINGS_TO_DISCARD.Any(ignoredString => propertyEntryName.Contains(ignoredString, StringComparison.OrdinalIgnoreCase)))
                            {
                                Debug.Log($"Skipping property \"{propertyEntryName}\" on \"{name}\" because it contains a string that is set to be discarded..");
                                continue;
                            }
                            
                            MetadataProperty newProperty = new()
                            {
                                Key = propertyKeyValuePair.Key,
                                Value = propertyKeyValuePair.Value
                            };

                            if (!filteredProperties.TryAdd(propertyKeyValuePair.Key, newProperty))
                            {
                                Debug.LogWarning($"Could not add Property \"{propertyKeyValuePair.Key}\" as there is already a Key with it in the parsed Dictionary..");
                            }
                        }

                        MetadataProperties metadataProperties = new()
                        {
                            Id = uuid,
                            Name = name,
                            Properties = filteredProperties
                        };

                        // The key here is the Guid alone, so two visitor entries with the same
                        // uuid but different names collapse into one. The first is kept and later
                        // ones only raise a warning.
                        if (!extractedMetadata.TryAdd(uuid, metadataProperties))
                        {
                            Debug.LogWarning($"Could not add Properties for the Evdarex Instance Element with Guid \"{uuid}\" as there is already a Key with it in the parsed Dictionary..");
                        }
                    }
                } while (theElementIterator.HasNext());

                return extractedMetadata.Count > 0 ? extractedMetadata : new Dictionary<Guid, MetadataProperties>();
            });
        }
    }
}
