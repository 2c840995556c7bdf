/*
 * Collects one property table into a dictionary that maps each property name to a MetadataValue.
 * The value's Name holds its text and its Type comes from MetadataValueHelper. The table calls the
 * Apply overload that matches each property's value type. Each overload converts the value where
 * needed and passes it to AddProperty, which keeps the first value for a name and only warns on
 * duplicates.
 */
using System;
using System.Collections.Generic;
using evdarex;
using UnityEngine;

namespace CalriNia.Services.MetadataProviderService.Evdarex
{
    public class MetadataPropertyVisitor : ModelData_PropertyTable.Visitor
    {
        public Dictionary<string, MetadataValue> Properties { get; } = new();

        private void AddProperty(string key, MetadataValue value)
        {
            if (!Properties.TryAdd(key, value))
            {
                Debug.LogWarning($"[{nameof(MetadataPropertyVisitor)}] Could not add Property [Key: {key}; Value: {value.Name}] as the Key already exists in the extracted Properties..");
            }
        }
        
        /// <summary>
        /// The value's ToString output becomes the stored text, so a box is stored as whatever that
        /// type's ToString returns. The type tag is derived from the value actually passed in.
        /// </summary>
        private void AddPropertyByConvertingValueToString<T>(Base_UTF16String theName, T theValue)
        {
            AddProperty(theName.ToString(), new MetadataValue
            {
                Name = theValue.ToString(),
                Type = MetadataValueHelper.GetMetadataValueTypeFromType(theValue)
            });
        }

        public override void Apply(Base_UTF16String theName, int theValue)
        {
            AddPropertyByConvertingValueToString(theName, theValue);
        }

        public override void Apply(Base_UTF16String theName, long theValue)
        {
            AddPropertyByConvertingValueToString(theName, theValue);
        }

        public override void Apply(Base_UTF16String theName, float theValue)
        {
            AddPropertyByConvertingValueToString(theName, theValue);
        }

        public override void Apply(Base_UTF16String theName, double theValue)
        {
            AddPropertyByConvertingValueToString(theName, theValue);
        }

        public override void Apply(Base_UTF16String theName, Base_UTF16String theValue)
        {
            AddPropertyByConvertingValueToString(theName, theValue);
        }

        public override void Apply(Base_UTF16String theName, ModelData_PropertyTable.TimeType theValue)
        {
            // myValue is read as seconds since the Unix epoch and shown in the local time zone, so
            // 0 becomes the epoch moment in the machine's local time. The tag is derived from the
            // converted DateTime.
            DateTime convertedTime = DateTimeOffset.FromUnixTimeSeconds(theValue.myValue).LocalDateTime;
            AddPropertyByConvertingValueToString(theName, convertedTime);
        }
        
        public override void Apply(Base_UTF16String theName, ModelData_Point theValue)
        {
            Vector3 convertedVector = ConvertModelDataPointToVector3(theValue);
            AddPropertyByConvertingValueToString(theName, convertedVector);
        }
        
        public override void Apply(Base_UTF16String theName, ModelData_Box theValue)
        {
            AddPropertyByConvertingValueToString(theName, theValue);
        }

        /// <summary>
        /// Each coordinate passes through double and is narrowed to float, so any precision beyond
        /// float is lost in the stored text.
        /// </summary>
        private Vector3 ConvertModelDataPointToVector3(ModelData_Point point) => new((float)Convert.ToDouble(point.X()), (float)Convert.ToDouble(point.Y()), (float)Convert.ToDouble(point.Z()));
    }
}
