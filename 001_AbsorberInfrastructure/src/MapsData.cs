using System;
using Absorber.Settings;
using UnityEngine;

public interface IServiceDefinition
{
    /// <summary>
    /// Selects which kind of service provider this definition describes.
    /// </summary>
    ServiceProvider.ServiceType Type { get; set; }
    string ServiceName { get; set; }
}

public static class ContentProvider
{
    /// <summary>
    /// Stays null until assigned, so every reader must check for null before using it.
    /// </summary>
    public static Uri Uri = null;
}
