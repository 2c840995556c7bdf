/*
 * Stores a geographic position as longitude, latitude, an absolute altitude and a relative
 * altitude, with copying, equality, zero checks and conversion from a network position. One lazily
 * created all-zero instance serves as the shared default.
 */
using System;
using _Absorber.Core.Network.Primatives;
using UnityEngine;

namespace _Absorber.Core.Maps.Locations
{
    [Serializable]
    public class Location : IEquatable<Location>
    {
        public double Longitude;
        public double Latitude;
        public float Altitude;
        public float RelativeAltitude;

        public Location Clone()
        {
            return new Location
            {
                Longitude = this.Longitude,
                Latitude = this.Latitude,
                Altitude = this.Altitude,
                RelativeAltitude = this.RelativeAltitude
            };
        }

        /// <summary>
        /// Compares longitude, latitude and altitude exactly; RelativeAltitude is not part of the
        /// comparison, and a null argument gives false.
        /// </summary>
        public bool Equals(Location other)
        {
            if (other == null)
            {
                return false;
            }
            return this.Longitude == other.Longitude && this.Latitude == other.Latitude && this.Altitude == other.Altitude;
        }

        public bool IsDefault()
        {
            return this.Longitude == 0 && this.Latitude == 0 && this.Altitude == 0;
        }

        public bool IsDefaultNoAlt()
        {
            return this.Longitude == 0 && this.Latitude == 0;
        }

        public override string ToString()
        {
            // Order is longitude, latitude, relative altitude, altitude, e.g. longitude 1,
            // latitude 2, relative 0, altitude 3 prints (1,2,0,3).
            return '(' + this.Longitude.ToString() + ',' + this.Latitude.ToString() + ',' + this.RelativeAltitude.ToString() + ',' + this.Altitude.ToString() + ')';
        }

        public static implicit operator Location(NetworkLocation location)
        {
            // Only longitude, latitude and altitude come from the network value; relative altitude
            // starts at 0.
            return new Location
            {
                Longitude = location.Longitude,
                Latitude = location.Latitude,
                Altitude = location.Altitude,
                RelativeAltitude = 0
            };
        }

        /// <summary>
        /// Created on first access; every caller then gets the same mutable instance, so changing
        /// its fields changes the default everywhere.
        /// </summary>
        private static Lazy<Location> _defaultLocationFactory = new Lazy<Location>(() => new Location());
        
        public static Location DefaultLocation => _defaultLocationFactory.Value;
    }
}
