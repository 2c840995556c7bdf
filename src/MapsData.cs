using System;
using UnityEngine;

// IServiceDefinition is declared once, in 030 ServiceProvider/IServiceDefinition.cs.

public static class ContentProvider
{
    /// <summary>
    /// Stays null until assigned, so every reader must check for null before using it.
    /// </summary>
    public static Uri Uri = null;
}
