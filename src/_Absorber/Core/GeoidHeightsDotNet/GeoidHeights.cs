/*
 * Loads the egm96-15.pgm geoid grid from streaming assets at startup and answers geoid undulation
 * queries for latitude and longitude in degrees. A load failure is logged as critical and quits
 * the application with exit code 1.
 */
using System;
using Absorber;
using Microsoft.Extensions.Logging;
using GeographicLib;
using UnityEngine;
using ZLogger;

namespace _Absorber.Core.GeoidHeightsDotNet
{
    [AbsLog("GeoidHeights")]
    public static partial class GeoidHeights
    {
        
        private static readonly Lazy<Geoid> GeoidLazy =
            new(() => new Geoid("egm96-15.pgm", Application.streamingAssetsPath, true, true));

        [RuntimeInitializeOnLoadMethod]
        private static void InitOnLoad()
        {
            try
            {
                // If creation throws, the Lazy caches the exception, so later Undulation calls
                // rethrow it.
                _ = GeoidLazy.Value; // force creation
            }
            catch (Exception ex)
            {
                Logger.ZLogCritical($"Could not load Geoid Heights! {ex}");
                Application.Quit(1);
            }
        }
        
        
        public static double Undulation(double degLat, double degLon) => GeoidLazy.Value.Evaluate(degLat, degLon);


    }
}
