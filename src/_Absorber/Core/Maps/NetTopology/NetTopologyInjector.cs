using System;
using _Absorber.Core.Extensions.Logging;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using NetTopologySuite;
using NetTopologySuite.Geometries;
using NetTopologySuite.Geometries.Implementation;
using UnityEngine;

namespace _Absorber.Core.Maps.NetTopology;

[AbsLog]
public class NetTopologyInjector : MonoBehaviour
{
    /// <summary>
    /// A fixed precision scale of 1e6 rounds coordinates to six decimal places.
    /// </summary>
    private const double DefaultScale = 1000000;
    /// <summary>
    /// Every geometry defaults to SRID 4326.
    /// </summary>
    private const int DefaultSRID = 4326;

    private static bool _loaded;

    /// <summary>
    /// Runs before any scene loads, so geometries built later pick up these defaults.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterAssembliesLoaded)]
    private static void InitNetTopology()
    {
        // Give NetTopologySuite our "back dated" Geometry with defaults to geodetic.
        NtsGeometryServices.Instance = new NtsGeometryServices(CoordinateArraySequenceFactory.Instance,
            new PrecisionModel(DefaultScale),
            DefaultSRID,
            GeometryOverlay.NG,
            new CoordinateEqualityComparer());
        // The flag lets Awake skip re-initialising when the startup hook has already run.
        _loaded = true;
    }

    private void Awake()
    {
        if (!_loaded)
        {
            // As a backup, just initialize here too. 
            InitNetTopology();
        }
    }

    private static ILogger Logger => _loggerLazy.Value;

    // For this one class To not be stripped, we need to setup the ZLog Lazy loader again.

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    private static void OnRuntimeInitializeOnLoadMethod()
    {
        // Recreates the lazy only after it has produced a value, so a logger from an earlier play
        // session is not reused.
        if (_loggerLazy.IsValueCreated)
        {
            _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<NetTopologyInjector>());
        }
    }

    private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<NetTopologyInjector>());
}
