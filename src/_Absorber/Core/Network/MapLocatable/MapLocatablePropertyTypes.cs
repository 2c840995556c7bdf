/*
 * Plain data holders, each implementing IMapLocatableProperty, with one kind of attachable value
 * per class and no logic of their own. Every class is marked for three serializers: Serializable,
 * MemoryPack (the reason for partial, so its generator can add code), and Odin through
 * OdinSerialize on each property.
 */
using System;
using _Absorber.Core.Services.NatoSymbology;
using _Absorber.Core.Maps.ActiveFeatures;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Core.Network.Primatives;
using MemoryPack;
using Newtonsoft.Json;
using Sirenix.Serialization;
using UnityEngine.Events;

namespace _Absorber.Core.Network.MapLocatable
{
    [Serializable]
    [MemoryPackable]
    public partial class MapLocatableImageUrlProperty : IMapLocatableProperty {
        [OdinSerialize]
        public string ImageUrl { get; set; }
        [OdinSerialize]
        public float AspectRatio { get; set; }
        [OdinSerialize] 
        public string ImageId { get; set; }
        [OdinSerialize]
        public string SequenceId { get; set; }
        [OdinSerialize]
        public bool IsPano { get; set; }
        /// <summary>
        /// Nullable, so an image with no heading can be told apart from one with a heading of zero.
        /// </summary>
        [OdinSerialize]
        public float? ImageHeading { get; set; }
    }
    
    [Serializable]
    [MemoryPackable]
    public partial class MapLocatableCountProperty : IMapLocatableProperty {
        /// <summary>
        /// Nullable, so null means no count, which is distinct from a count of zero.
        /// </summary>
        [OdinSerialize]
        public int? Count { get; set; }
    }
    
    [Serializable]
    [MemoryPackable]
    public partial class MapLocatableActiveFeatureProperty : IMapLocatableProperty {
        [OdinSerialize]
        public ActiveFeature? Feature { get; set; }
    }
    
    [Serializable]
    [MemoryPackable]
    public partial class MapLocatableVideoStreamProperty : IMapLocatableProperty {
        [OdinSerialize]
        public string VideoUrl { get; set; }
        /// <summary>
        /// Nullable, so null means the stream has no camera frustum settings.
        /// </summary>
        [OdinSerialize]
        public CameraFrustumSettings? CameraSettings { get; set; }
    }
    
    [Serializable]
    [MemoryPackable]
    public partial class MapLocatableIdentificationProperty : IMapLocatableProperty {
        [OdinSerialize]
        public SymbolIdentificationCode? IdentificationCode { get; set; }
    }
    
    [Serializable]
    [MemoryPackable]
    public partial class MapLocatableDescriptionProperty : IMapLocatableProperty {
        [OdinSerialize]
        public string Description { get; set; }
    }
}
