// Stand-in for Infinity Code Online Maps' OnlineMapsProvider (map plug-in): a tile provider and its map types, looked up by "provider.type" ids.
using System;
using System.Collections.Generic;
using System.Linq;

public class OnlineMapsProvider
{
    public class MapType
    {
        public MapType(string id, string title = null)
        {
            this.id = id;
            this.title = title ?? id;
        }

        public readonly string id;
        public readonly string title;
        public OnlineMapsProvider provider { get; internal set; }

        public string fullID => provider != null ? provider.id + "." + id : id;

        public override string ToString() => fullID;
    }

    private static readonly List<OnlineMapsProvider> Providers = new List<OnlineMapsProvider>();
    private readonly List<MapType> _types = new List<MapType>();

    public OnlineMapsProvider(string id, string title, bool hasLabels = false)
    {
        this.id = id;
        this.title = title;
        this.hasLabels = hasLabels;
    }

    public readonly string id;
    public readonly string title;
    public readonly bool hasLabels;

    public MapType[] types => _types.ToArray();

    public void AppendTypes(params MapType[] newTypes)
    {
        foreach (var type in newTypes)
        {
            type.provider = this;
            _types.RemoveAll(t => t.id == type.id);
            _types.Add(type);
        }
    }

    /// <summary>Adds the provider, replacing one with the same id.</summary>
    public static void AddProvider(OnlineMapsProvider provider)
    {
        Providers.RemoveAll(p => p.id == provider.id);
        Providers.Add(provider);
    }

    /// <summary>Finds "provider.type"; null when unknown.</summary>
    public static MapType FindMapType(string mapTypeId)
    {
        if (string.IsNullOrEmpty(mapTypeId)) return null;
        var dot = mapTypeId.IndexOf('.');
        var providerId = dot < 0 ? mapTypeId : mapTypeId.Substring(0, dot);
        var typeId = dot < 0 ? null : mapTypeId.Substring(dot + 1);
        var provider = Providers.FirstOrDefault(p => p.id == providerId);
        if (provider == null) return null;
        return typeId == null ? provider._types.FirstOrDefault() : provider._types.FirstOrDefault(t => t.id == typeId);
    }
}
