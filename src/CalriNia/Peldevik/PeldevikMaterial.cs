/*
 * Captures a Unity material's shader name, colors, scalar settings and texture slots into a
 * serializable asset, and later rebuilds a Unity material from that data. During export, the
 * capturing constructor pulls values through the TryGetProperty overloads and registers each
 * referenced Texture2D once in a dictionary and id counter shared across the export, storing only
 * integer asset ids. ToBytes and FromBytes write and read the captured fields in one fixed order.
 * On import, CreateMaterial resolves those ids through a map from id to texture and writes values
 * back through TrySetTexture and TrySetProperty, which skip any property the chosen shader lacks.
 */
using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.Services.MultiUser;
using UnityEngine;

namespace CalriNia.Peldevik
{
    public class PeldevikMaterial : PeldevikAsset
    {
        /// <summary>
        /// Both fields are set by CreateMaterial and read by the TrySetTexture and TrySetProperty
        /// helpers, so those helpers only work inside a CreateMaterial call.
        /// </summary>
        private Material _createdMaterial;
        private Dictionary<int, Texture2D> _textureMap;

        private string _shader;
        private int _renderingMode;

        /// <summary>
        /// Texture slots hold asset ids, not textures. The capture leaves 0 when the slot is
        /// missing or has no Texture2D assigned.
        /// </summary>
        private int _mainTextureAssetId;
        private int _normalMapAssetId;
        private int _metallicGlossMapAssetId;
        private int _specGlossMapAssetId;
        private int _parallaxMapAssetId;
        private int _aoMapAssetId;
        private int _detailMapAssetId;
        private int _detailAlbedoAssetId;
        private int _detailNormalAssetId;
        private int _emissionMapAssetId;

        private Color _color;
        private Color _specularColor;
        private Color _emissionColor;

        private float _metallic;
        private float _smoothness;
        private float _alphaCutoff;
        private float _bumpScale;
        private float _parallaxScale;
        private float _occlusionStrength;
        private float _detailNormalMapScale;
        private float _detailUV;

        private bool _emissive;

        private Vector2 _tiling;
        private Vector2 _offset;
        private Vector2 _detailTiling;
        private Vector2 _detailOffset;


        private bool _enableGpuInstancing;
        private bool _enableDoubleSidedGI;


        public override int Version { get; set; }
        public override int AssetId { get; set; }
        public override string Name { get; set; }

        /// <summary>
        /// All fields keep their defaults until FromBytes fills them.
        /// </summary>
        public PeldevikMaterial()
        {
        }

        /// <summary>
        /// Each Texture2D not yet in textureReference gets the next id from assetIdGenerator and is
        /// added to createdPeldevikTextures. A texture already seen reuses its id, so a texture shared
        /// between materials is emitted once. Callers must pass the same dictionary and counter for
        /// every material in one export.
        /// </summary>
        public PeldevikMaterial(Material sharedMaterial, int assetId, PeldevikVersion version,
            ref Dictionary<Texture2D, int> textureReference, ref int assetIdGenerator,
            out List<PeldevikTexture> createdPeldevikTextures)
        {
            // Every version number runs the case-0 capture, because default shares that label,
            // while Version keeps the number it was given and is later written by ToBytes.
            Version = version.PeldevikMaterialVersion;

            switch (Version)
            {
                default:
                case 0:
                    createdPeldevikTextures = new List<PeldevikTexture>();
                    AssetId = assetId;

                    Name = sharedMaterial.name;
                    _shader = sharedMaterial.shader.name;

                    _color = sharedMaterial.GetColor("_Color");

                    // Main texture id plus its tiling and offset; when the material lacks the
                    // slot, tiling and offset both come back as (1,1).
                    TryGetProperty(sharedMaterial, PeldevikConstants.PROPERTY_MAINTEX_ID, out _mainTextureAssetId,
                        out _tiling, out _offset, version, ref textureReference, ref assetIdGenerator,
                        ref createdPeldevikTextures);
                    TryGetProperty(sharedMaterial, PeldevikConstants.PROPERTY_DETAIL_ALBEDOMAP_ID, out _detailAlbedoAssetId,
                        out _detailTiling, out _detailOffset, version, ref textureReference, ref assetIdGenerator,
                        ref createdPeldevikTextures);
                    // The detail UV layout is kept as a float, as the material stores it.
                    TryGetProperty(sharedMaterial, PeldevikConstants.PROPERTY_DETAIL_UVLAYOUT_ID, out _detailUV);

                    // Rendering mode, instancing and double-sided GI are captured only for shader
                    // names containing "Standard"; other shaders keep mode 0 and both flags false.
                    if (_shader.Contains("Standard"))
                    {
                        TryGetProperty(sharedMaterial, PeldevikConstants.PROPERTY_MODE_ID, out _renderingMode);
                        _enableGpuInstancing = sharedMaterial.enableInstancing;
                        _enableDoubleSidedGI = sharedMaterial.doubleSidedGI;
                    }
                    else
                    {
                        _enableGpuInstancing = false;
                        _enableDoubleSidedGI = false;
                    }

                    TryGetProperty(sharedMaterial, PeldevikConstants.PROPERTY_ALPHA_CUTOFF_ID, out _alphaCutoff);

                    // Emission counts only when the material has the emission color property. It
                    // then becomes emissive if the color differs from opaque black and has alpha
                    // above 0, or if an emission map is assigned. Example: (1,0,0,0) has alpha 0,
                    // so it counts only with a map; (0,0,0,1) equals Color.black, so it also needs
                    // a map.
                    if (TryGetProperty(sharedMaterial, PeldevikConstants.PROPERTY_EMISSIONCOLOR_ID, out _emissionColor))
                    {
                        if (_emissionColor != Color.black && _emissionColor.a > 0f)
                        {
                            _emissive = true;
                        }

                        if (sharedMaterial.GetTexture(PeldevikConstants.PROPERTY_EMISSIONMAP_ID) != null)
                        {
                            _emissive = true;
                        }
                    }


                    // The bump scale is read whenever the normal-map slot exists, since
                    // TryGetProperty returns true even with no texture assigned; without the slot,
                    // _bumpScale stays 0.
                    if (TryGetProperty(sharedMaterial, PeldevikConstants.PROPERTY_BUMPMAP_ID, out _normalMapAssetId,
                        version, ref textureReference, ref assetIdGenerator, ref createdPeldevikTextures))
                    {
                        TryGetProperty(sharedMaterial, PeldevikConstants.PROPERTY_BUMPSCALE_ID, out _bumpScale);
                    }

                    // When a property is missing, these fall back to 0, 0 and black.
                    TryGetProperty(sharedMaterial, PeldevikConstants.PROPERTY_GLOSSINESS_ID, out _smoothness);
                    TryGetProperty(sharedMaterial, PeldevikConstants.PROPERTY_METALLIC_ID, out _metallic);
                    TryGetProperty(sharedMaterial, PeldevikConstants.PROPERTY_SPECCOLOR_ID, out _specularColor);

                    if (TryGetProperty(sharedMaterial, PeldevikConstants.PROPERTY_AOMAP_ID, out _aoMapAssetId, version,
                        ref textureReference, ref assetIdGenerator, ref createdPeldevikTextures))
                    {
                        TryGetProperty(sharedMaterial, PeldevikConstants.PROPERTY_OCCLUSIONSTRENGTH_ID,
                            out _occlusionStrength);
                    }

                    if (TryGetProperty(sharedMaterial, PeldevikConstants.PROPERTY_PARALLAXMAP_ID, out _parallaxMapAssetId,
                        version, ref textureReference, ref assetIdGenerator, ref createdPeldevikTextures))
                    {
                        TryGetProperty(sharedMaterial, PeldevikConstants.PROPERTY_HEIGHTSCALE_ID, out _parallaxScale);
                    }

                    TryGetProperty(sharedMaterial, PeldevikConstants.PROPERTY_METALLICGLOSSMAP_ID,
                        out _metallicGlossMapAssetId, version, ref textureReference, ref assetIdGenerator,
                        ref createdPeldevikTextures);
                    TryGetProperty(sharedMaterial, PeldevikConstants.PROPERTY_SPECGLOSSMAP_ID, out _specGlossMapAssetId,
                        version, ref textureReference, ref assetIdGenerator, ref createdPeldevikTextures);
                    TryGetProperty(sharedMaterial, PeldevikConstants.PROPERTY_EMISSIONMAP_ID, out _emissionMapAssetId,
                        version, ref textureReference, ref assetIdGenerator, ref createdPeldevikTextures);

                    if (TryGetProperty(sharedMaterial, PeldevikConstants.PROPERTY_DETAIL_NORMALMAP_ID,
                        out _detailNormalAssetId, version, ref textureReference, ref assetIdGenerator,
                        ref createdPeldevikTextures))
                    {
                        TryGetProperty(sharedMaterial, PeldevikConstants.PROPERTY_DETAIL_NORMALMAP_SCALE_ID,
                            out _detailNormalMapScale);
                    }

                    break;
            }
        }

        /// <summary>
        /// Wraps the plain texture capture and adds the slot's scale and offset only when the slot
        /// exists.
        /// </summary>
        private bool TryGetProperty(Material sharedMaterial, int property, out int assetID, out Vector2 tiling,
            out Vector2 offset, PeldevikVersion version, ref Dictionary<Texture2D, int> textureReference,
            ref int assetIdGenerator, ref List<PeldevikTexture> createdPeldevikTextures)
        {
            var result = TryGetProperty(sharedMaterial, property, out assetID, version, ref textureReference,
                ref assetIdGenerator, ref createdPeldevikTextures);
            if (result)
            {
                tiling = sharedMaterial.GetTextureScale(property);
                offset = sharedMaterial.GetTextureOffset(property);
                return result;
            }

            tiling = Vector2.one;
            offset = Vector2.one;
            return result;
        }

        /// <summary>
        /// Returns true when the property exists, whether or not a Texture2D is assigned. assetID
        /// is 0 unless a texture is found. That texture gets a fresh id the first time and reuses
        /// its stored id afterwards.
        /// </summary>
        private bool TryGetProperty(Material sharedMaterial, int property, out int assetID, PeldevikVersion version,
            ref Dictionary<Texture2D, int> textureReference, ref int assetIdGenerator,
            ref List<PeldevikTexture> createdPeldevikTextures)
        {
            assetID = 0;

            if (sharedMaterial.HasProperty(property))
            {
                // try create Peldevik Texture2D
                var texture = sharedMaterial.GetTexture(property) as Texture2D;
                // The as-cast gives null for any texture that is not a Texture2D, and Unity's bool
                // conversion is false for null or destroyed objects. In those cases assetID stays
                // 0 and the method still returns true.
                if (texture)
                {
                    if (textureReference.ContainsKey(texture) == false)
                    {
                        // Post-increment: with the counter at 5, this texture gets id 5 and the
                        // counter moves to 6 for the next new texture.
                        var newId = assetIdGenerator++;
                        textureReference.Add(texture, newId);
                        // Only first sightings create a PeldevikTexture, so the caller's list
                        // holds just the textures that are new to this export.
                        createdPeldevikTextures.Add(new PeldevikTexture(texture, newId, version));
                        assetID = newId;
                    }
                    else
                    {
                        // A texture already registered by an earlier slot or material reuses its
                        // id and adds nothing to the list.
                        assetID = textureReference[texture];
                    }
                }

                return true;
            }

            return false;
        }

        private bool TryGetProperty(Material sharedMaterial, int property, out float value)
        {
            if (sharedMaterial.HasProperty(property))
            {
                value = sharedMaterial.GetFloat(property);
                return true;
            }

            value = 0.0f;
            return false;
        }

        /// <summary>
        /// The float is truncated toward zero by the cast, e.g. 2.9 becomes 2 and -1.5 becomes -1.
        /// </summary>
        private bool TryGetProperty(Material sharedMaterial, int property, out int value)
        {
            if (sharedMaterial.HasProperty(property))
            {
                value = (int)sharedMaterial.GetFloat(property);
                return true;
            }

            value = 0;
            return false;
        }

        /// <summary>
        /// Black is the fallback, which the emission check treats as non-emissive.
        /// </summary>
        private bool TryGetProperty(Material sharedMaterial, int property, out Color value)
        {
            if (sharedMaterial.HasProperty(property))
            {
                value = sharedMaterial.GetColor(property);
                return true;
            }

            value = Color.black;
            return false;
        }

        /// <summary>
        /// Looks the id up in the map passed to CreateMaterial. An id with no entry leaves the slot
        /// untouched and returns false, which callers use to skip the matching scale value.
        /// </summary>
        private bool TrySetTexture(int property, int id)
        {
            if (_textureMap.TryGetValue(id, out var texture))
            {
                _createdMaterial.SetTexture(property, texture);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Scale and offset are applied only when the texture is found, so a missing texture leaves
        /// the new material's defaults in place.
        /// </summary>
        private bool TrySetTexture(int property, int id, Vector2 tiling, Vector3 offset)
        {
            if (_textureMap.TryGetValue(id, out var texture))
            {
                _createdMaterial.SetTextureScale(property, tiling);
                _createdMaterial.SetTextureOffset(property, offset);
                _createdMaterial.SetTexture(property, texture);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Properties the chosen shader lacks are skipped silently, so values captured under one
        /// shader can be applied to a different fallback shader.
        /// </summary>
        private bool TrySetProperty(int property, float value)
        {
            if (_createdMaterial.HasProperty(property))
            {
                _createdMaterial.SetFloat(property, value);
                return true;
            }

            return false;
        }

        private bool TrySetProperty(int property, Color color)
        {
            if (_createdMaterial.HasProperty(property))
            {
                _createdMaterial.SetColor(property, color);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Stores the map in _textureMap and replaces _createdMaterial on every call, so each call
        /// returns a new material built from the same captured data.
        /// </summary>
        public Material CreateMaterial(Dictionary<int, Texture2D> textureMap, Shader defaultShader)
        {
            _textureMap = textureMap;

            // Shader.Find returns null for a name not available at runtime; the caller's default
            // shader is used then.
            var shader = Shader.Find(_shader);
            if (shader == null)
            {
                shader = defaultShader;
            }

            _createdMaterial = new Material(shader);
            _createdMaterial.name = Name;

            // Sets the color through both the color property and the "_Color" name.
            _createdMaterial.color = _color;
            _createdMaterial.SetColor("_Color", _color);

            TrySetTexture(PeldevikConstants.PROPERTY_MAINTEX_ID, _mainTextureAssetId, _tiling,
                _offset);
            TrySetTexture(PeldevikConstants.PROPERTY_DETAIL_ALBEDOMAP_ID, _detailAlbedoAssetId, _detailTiling,
                _detailOffset);

            TrySetProperty(PeldevikConstants.PROPERTY_DETAIL_UVLAYOUT_ID, _detailUV);
            
            // The int rendering mode goes through the float overload by implicit conversion,
            // mirroring how it was read with GetFloat.
            TrySetProperty(PeldevikConstants.PROPERTY_MODE_ID, _renderingMode);
            _createdMaterial.enableInstancing = _enableGpuInstancing;
            _createdMaterial.doubleSidedGI = _enableDoubleSidedGI;

            TrySetProperty(PeldevikConstants.PROPERTY_ALPHA_CUTOFF_ID, _alphaCutoff);

            // The emission color and map are applied only when the capture judged the material
            // emissive. The baked-emissive GI flag is set only when the emission map is found in
            // the texture map.
            if (_emissive)
            {
                TrySetProperty(PeldevikConstants.PROPERTY_EMISSIONCOLOR_ID, _emissionColor);
                if (TrySetTexture(PeldevikConstants.PROPERTY_EMISSIONMAP_ID, _emissionMapAssetId))
                {
                    _createdMaterial.globalIlluminationFlags = MaterialGlobalIlluminationFlags.BakedEmissive;
                }
            }

            // The bump scale is written only when the normal map resolves, so a stored scale
            // without a texture has no effect.
            if (TrySetTexture(PeldevikConstants.PROPERTY_BUMPMAP_ID, _normalMapAssetId))
            {
                TrySetProperty(PeldevikConstants.PROPERTY_BUMPSCALE_ID, _bumpScale);
            }

            TrySetProperty(PeldevikConstants.PROPERTY_GLOSSINESS_ID, _smoothness);
            TrySetProperty(PeldevikConstants.PROPERTY_METALLIC_ID, _metallic);
            TrySetProperty(PeldevikConstants.PROPERTY_METALLIC_ID, _metallic);
            TrySetProperty(PeldevikConstants.PROPERTY_SPECCOLOR_ID, _specularColor);

            if (TrySetTexture(PeldevikConstants.PROPERTY_AOMAP_ID, _aoMapAssetId))
            {
                TrySetProperty(PeldevikConstants.PROPERTY_OCCLUSIONSTRENGTH_ID, _occlusionStrength);
            }

            if (TrySetTexture(PeldevikConstants.PROPERTY_PARALLAXMAP_ID, _parallaxMapAssetId))
            {
                TrySetProperty(PeldevikConstants.PROPERTY_HEIGHTSCALE_ID, _parallaxScale);
            }

            TrySetTexture(PeldevikConstants.PROPERTY_METALLICGLOSSMAP_ID, _metallicGlossMapAssetId);
            TrySetTexture(PeldevikConstants.PROPERTY_SPECGLOSSMAP_ID, _specGlossMapAssetId);

            if (TrySetTexture(PeldevikConstants.PROPERTY_DETAIL_NORMALMAP_ID, _detailNormalAssetId))
            {
                TrySetProperty(PeldevikConstants.PROPERTY_DETAIL_NORMALMAP_SCALE_ID, _detailNormalMapScale);
            }

            return _createdMaterial;
        }

        /// <summary>
        /// Writes the version first, so that a reader can pick the layout before reading the rest.
        /// Every version value uses the case-0 layout.
        /// </summary>
        public override byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            var versionBytes = serializationProvider.ToBytes(Version);

            switch (Version)
            {
                default:
                case 0:
                    var assetIdBytes = serializationProvider.ToBytes(AssetId);
                    var nameBytes = serializationProvider.ToBytes(Name);
                    var shaderBytes = serializationProvider.ToBytes(_shader);

                    var renderingModeBytes = serializationProvider.ToBytes(_renderingMode);

                    var mainTextureIdBytes = serializationProvider.ToBytes(_mainTextureAssetId);
                    var normalMapIdBytes = serializationProvider.ToBytes(_normalMapAssetId);
                    var metallicGlossMapIdBytes = serializationProvider.ToBytes(_metallicGlossMapAssetId);
                    var specGlossMapIdBytes = serializationProvider.ToBytes(_specGlossMapAssetId);
                    var parallaxMapIdBytes = serializationProvider.ToBytes(_parallaxMapAssetId);
                    var aoMapIdBytes = serializationProvider.ToBytes(_aoMapAssetId);
                    var detailMapIdBytes = serializationProvider.ToBytes(_detailMapAssetId);
                    var detailAlbedoIdBytes = serializationProvider.ToBytes(_detailAlbedoAssetId);
                    var detailNormalIdBytes = serializationProvider.ToBytes(_detailNormalAssetId);
                    var emissionMapIdBytes = serializationProvider.ToBytes(_emissionMapAssetId);

                    var mainColorBytes = serializationProvider.ToBytes(_color);
                    var specularColorBytes = serializationProvider.ToBytes(_specularColor);
                    var emissionColorBytes = serializationProvider.ToBytes(_emissionColor);

                    var metallicBytes = serializationProvider.ToBytes(_metallic);
                    var smoothnessBytes = serializationProvider.ToBytes(_smoothness);
                    var alphaCutoffBytes = serializationProvider.ToBytes(_alphaCutoff);
                    var bumpScaleBytes = serializationProvider.ToBytes(_bumpScale);
                    var parallaxScaleBytes = serializationProvider.ToBytes(_parallaxScale);
                    var occlusionStrengthBytes = serializationProvider.ToBytes(_occlusionStrength);
                    var detailNormalMapScaleBytes = serializationProvider.ToBytes(_detailNormalMapScale);
                    var detailUVBytes = serializationProvider.ToBytes(_detailUV);

                    var emissiveBytes = serializationProvider.ToBytes(_emissive);

                    var tilingBytes = serializationProvider.ToBytes(_tiling);
                    var offsetBytes = serializationProvider.ToBytes(_offset);
                    var detailTilingBytes = serializationProvider.ToBytes(_detailTiling);
                    var detailOffsetBytes = serializationProvider.ToBytes(_detailOffset);

                    var enableGpuInstancingBytes = serializationProvider.ToBytes(_enableGpuInstancing);
                    var enableDoubleSidedGIBytes = serializationProvider.ToBytes(_enableDoubleSidedGI);

                    // The order here (version, asset id, name, shader, mode, ten texture ids,
                    // three colors, eight floats, the emissive flag, four Vector2s, two flags)
                    // must match FromBytes exactly. Any added, removed or reordered field has to
                    // change both methods, or later values are read from the wrong bytes.
                    return new ByteBuffer(
                            versionBytes,
                            assetIdBytes,
                            nameBytes,
                            shaderBytes,
                            renderingModeBytes,
                            mainTextureIdBytes,
                            normalMapIdBytes,
                            metallicGlossMapIdBytes,
                            specGlossMapIdBytes,
                            parallaxMapIdBytes,
                            aoMapIdBytes,
                            detailMapIdBytes,
                            detailAlbedoIdBytes,
                            detailNormalIdBytes,
                            emissionMapIdBytes,
                            mainColorBytes,
                            specularColorBytes,
                            emissionColorBytes,
                            metallicBytes,
                            smoothnessBytes,
                            alphaCutoffBytes,
                            bumpScaleBytes,
                            parallaxScaleBytes,
                            occlusionStrengthBytes,
                            detailNormalMapScaleBytes,
                            detailUVBytes,
                            emissiveBytes,
                            tilingBytes,
                            offsetBytes,
                            detailTilingBytes,
                            detailOffsetBytes,
                            enableGpuInstancingBytes,
                            enableDoubleSidedGIBytes)
                        .Array;
            }
        }

        /// <summary>
        /// Reads the version and then, for version 0, every field in the order ToBytes writes them.
        /// </summary>
        public override void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            Version = serializationProvider.ReadInt(ref bytes);

            switch (Version)
            {
                // For any other version, nothing after the version is read and all other fields
                // keep their current values.
                default:
                    break;

                case 0:
                    AssetId = serializationProvider.ReadInt(ref bytes);
                    Name = serializationProvider.ReadString(ref bytes);
                    _shader = serializationProvider.ReadString(ref bytes);

                    _renderingMode = serializationProvider.ReadInt(ref bytes);

                    _mainTextureAssetId = serializationProvider.ReadInt(ref bytes);
                    _normalMapAssetId = serializationProvider.ReadInt(ref bytes);
                    _metallicGlossMapAssetId = serializationProvider.ReadInt(ref bytes);
                    _specGlossMapAssetId = serializationProvider.ReadInt(ref bytes);
                    _parallaxMapAssetId = serializationProvider.ReadInt(ref bytes);
                    _aoMapAssetId = serializationProvider.ReadInt(ref bytes);
                    _detailMapAssetId = serializationProvider.ReadInt(ref bytes);
                    _detailAlbedoAssetId = serializationProvider.ReadInt(ref bytes);
                    _detailNormalAssetId = serializationProvider.ReadInt(ref bytes);
                    _emissionMapAssetId = serializationProvider.ReadInt(ref bytes);

                    _color = serializationProvider.ReadColor(ref bytes);
                    _specularColor = serializationProvider.ReadColor(ref bytes);
                    _emissionColor = serializationProvider.ReadColor(ref bytes);

                    _metallic = serializationProvider.ReadFloat(ref bytes);
                    _smoothness = serializationProvider.ReadFloat(ref bytes);
                    _alphaCutoff = serializationProvider.ReadFloat(ref bytes);
                    _bumpScale = serializationProvider.ReadFloat(ref bytes);
                    _parallaxScale = serializationProvider.ReadFloat(ref bytes);
                    _occlusionStrength = serializationProvider.ReadFloat(ref bytes);
                    _detailNormalMapScale = serializationProvider.ReadFloat(ref bytes);
                    _detailUV = serializationProvider.ReadFloat(ref bytes);

                    _emissive = serializationProvider.ReadBool(ref bytes);

                    _tiling = serializationProvider.ReadVector2(ref bytes);
                    _offset = serializationProvider.ReadVector2(ref bytes);
                    _detailTiling = serializationProvider.ReadVector2(ref bytes);
                    _detailOffset = serializationProvider.ReadVector2(ref bytes);

                    _enableGpuInstancing = serializationProvider.ReadBool(ref bytes);
                    _enableDoubleSidedGI = serializationProvider.ReadBool(ref bytes);
                    break;
            }
        }
    }
}
