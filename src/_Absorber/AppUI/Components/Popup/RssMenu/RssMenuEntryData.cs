/*
 * Mutable record struct that converts between an RssFeedService and a row's display data.
 */
using System;
using _Absorber.AppUI.Components.Field.Utils.UIDataConvertibles;
using _Absorber.Infrastructure.Maps.Services;

namespace _Absorber.AppUI.Components.Popup.RssMenu
{
    /// <summary>
    /// Represents the data for a single RSS menu entry.
    /// </summary>
    public record struct RssMenuEntryData : 
        IRssServiceConvertible<RssMenuEntryData>
    {
        public string Name;
        public string Uri;
        public bool IsAvailable;
        public bool IsEnabled;
        public float? IntervalMs;

        /// <summary>
        /// This copies five values from the service and returns the updated struct by value; only a
        /// variable receiver keeps the change.
        /// </summary>
        public RssMenuEntryData ApplyDataValue(RssFeedService dataValue)
        {
            Name = dataValue.Definition.ServiceName;
            Uri = dataValue.Definition.Url;
            IsAvailable = dataValue.IsAvailable;
            IsEnabled = dataValue.IsEnabled;
            IntervalMs = dataValue.Definition.IntervalMilliseconds;
            
            return this;
        }

        /// <summary>
        /// Only IsEnabled is written back; name, URL, availability and interval come from the
        /// service alone.
        /// </summary>
        public RssFeedService ApplyUIValue(RssFeedService dataValue)
        {
            dataValue.IsEnabled = IsEnabled;
            
            return dataValue;
        }
    }
}
