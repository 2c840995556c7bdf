/*
 * Serializable record of one element's metadata: its Guid, its name and its properties keyed by
 * property name, empty by default.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalriNia.Services.MetadataProviderService
{
    [Serializable]
    public class MetadataProperties
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

       public Dictionary<string, MetadataProperty> Properties { get; set; } = new Dictionary<string, MetadataProperty>();
    }
}
