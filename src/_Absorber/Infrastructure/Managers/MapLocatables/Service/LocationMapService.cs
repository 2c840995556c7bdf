using System;
using System.Collections.Generic;
using System.Linq;
using _Absorber.Core.GeoidHeightsDotNet;
using _Absorber.Core.Managers.Absorber;
using _Absorber.Core.Managers.Session;
using _Absorber.Core.Maps.Locatable;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Services.Camera;
using _Absorber.Core.Utility.Enum.Location;
using _Absorber.Core.Utility.Enum.PositionStrategy;
using _Absorber.Core.Utility.MathUtils;
using _Absorber.Infrastructure;
using _Absorber.Infrastructure.Jobs.LateUpdateJobs;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Extensions;
using _Absorber.Infrastructure.Managers.MapLocatables.Strategy;
using _Absorber.Infrastructure.Managers.MapLocatables.Strategy.Abstract;
using JobIt.Runtime.Impl.JobScheduler;
using UnityEngine;
using UnityEngine.TestTools;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Service {
  /// <summary>
  /// The service runs at execution order 5, so its callbacks run after scripts with lower order
  /// values.
  /// </summary>
  [DefaultExecutionOrder(5)]
  public class LocationMapService : AbsorberManager<LocationMapService>, ISessionComponent {
    private const float MapToUnityRatio = 60f;

    /// <summary>
    /// This Dictionary is used to look up the positional strategy for each object
    /// currently present in the world.
    /// </summary>
    private readonly Dictionary<IMapLocatable, IPositioningStrategy>
      _posStrategies = new();

    /// <summary>
    /// This Dictionary is used to Store the Transform that defines the
    /// authoritative position for IMapLocatables 
    /// </summary>
    /// <remarks>
    /// This transform is used to compute the local coordinates for IMapLocatables.
    /// This transform is used value of GameObject.transform.position when the Authority
    /// is set to Local or Server. When the Authority is set to Peer the value returned by
    /// GameObject.transform.position is directly used to get the Absolute Coordinates(lat lon alt)
    /// The latter methodology is always preferred. Therefore, when possible, Entities are also
    /// registered with ClientPlayer instances so that local authority is possible.
    /// </remarks>
    private readonly
      Dictionary<IMapLocatable,
        Transform
      > _authTargets = new();

    /// <summary>
    /// This dictionary is used to store the Authority level for an IMapLocatable Instance
    /// Depending on the authority computation of the Lat Lon Alt may be different
    /// </summary>
    /// <remarks>
    /// Authority Levels default to Local Initially. If initially the Authority is set to 
    /// None, Updates are skipped until the Level Changes. If the level never changes the
    /// Entity will be registered as unmoving.
    /// </remarks>
    private readonly Dictionary<IMapLocatable, LocationAuthority>
      _locatableAuth = new();

    /// <summary>
    /// This Dictionary maps Locatables to the corresponding JobIt data struct for their schedulers. 
    /// </summary>
    private readonly Dictionary<IMapLocatable,
      LocationMapServiceJob.LocationMapJobElement>
      _jobDataMap = new();

    #region Manager

    [ExcludeFromCoverage]
    public void Init() {
    }

    [ExcludeFromCoverage]
    public void CleanUp() {
      // A snapshot of the keys is taken because UnregisterLocatable removes entries from
      // _posStrategies while this loop runs.
      foreach (var w in _posStrategies.Keys.ToArray())
        UnregisterLocatable(w);

      // These maps are cleared afterwards to drop authority entries that exist without a strategy.
      // SetLocatableAuthority can add such entries for locatables that were never registered.
      _authTargets.Clear();
      _locatableAuth.Clear();
      _posStrategies.Clear();
      _jobDataMap.Clear();
    }

    #endregion

    #region Locatables

    public void OnDestroy() {
      CleanUp();
    }

    /// <summary>
    /// This function should be called for all static objects to enable them to be positioned in worldspace.
    /// </summary>
    /// <param name="locatable">An object that implements IMapLocatable</param>
    /// <param name="initialLocation">A starting position for the object</param>
    /// <param name="authority">who should be the entity updating the coordinate transform. </param>
    /// <param name="authorityTarget">The target transform for the entity defined by authority</param>
    /// <param name="strategy">Indicates which mapping strategy will be used to position the locatable</param>
    public void RegisterLocatable(IMapLocatable locatable,
      NetworkLocation initialLocation,
      LocationAuthority authority,
      Transform authorityTarget,
      PositioningStrategies strategy = PositioningStrategies.Static) {
      // Registering an already registered locatable again does nothing. The first strategy,
      // authority and target stay in place, and the new arguments are ignored.
      if (_posStrategies.ContainsKey(locatable))
        return;

      IPositioningStrategy strategyImmpl = strategy switch {
        PositioningStrategies.Pin => new PinPositioningStrategy(locatable,
          initialLocation),
        PositioningStrategies.Camera => new CamHeightPositioningStrategy(locatable,
          initialLocation),
        PositioningStrategies.Static => new StaticPositioningStrategy(locatable,
          initialLocation),
        _ => null
      };

      // An unrecognised strategy value leaves the locatable completely unregistered, and nothing
      // is added to any dictionary.
      if (strategyImmpl == null)
        return;

      // The authority must be stored before the job element is built. If the authority is None, no
      // authority entry is created. updateJob is false because the job is not registered yet, so
      // UpdateLocationJob would find no job data.
      SetLocatableAuthority(locatable, authorityTarget, authority, false);

      var jobData = new LocationMapServiceJob.LocationMapJobElement {
        owner = locatable.Owner,
        posStrat = strategyImmpl,
        authority = authority,
        authTarget = authorityTarget
      };

      // _jobDataMap must hold the element before the scheduler gets it, because UpdateLocationJob
      // later reads from _jobDataMap[locatable] without checking.
      _jobDataMap.Add(locatable, jobData);
      UpdateJobScheduler.Register<LocationMapServiceJob,
        LocationMapServiceJob.LocationMapJobElement>(locatable.Owner, jobData);

      // _posStrategies is filled last and is the map that marks a locatable as registered.
      _posStrategies.Add(locatable, strategyImmpl);
    }

    /// <summary>
    /// Removes this IMapLocatable and its positioning from the system.
    /// </summary>
    /// <param name="locatable">An IMapLocatable that implements the basic interface for positioning</param>
    public void UnregisterLocatable(IMapLocatable locatable) {
      if (!_posStrategies.TryGetValue(locatable, out var strategy)) return;
      // The job is withdrawn before the strategy is disposed, so the scheduler is no longer
      // holding the strategy when it is disposed.
      UpdateJobScheduler.Withdraw<LocationMapServiceJob,
          LocationMapServiceJob.LocationMapJobElement>(locatable.Owner);

      _posStrategies.Remove(locatable);
      _jobDataMap.Remove(locatable);
      strategy.Dispose();

      _authTargets.Remove(locatable);
      _locatableAuth.Remove(locatable);
    }


    /// <summary>
    /// Returns the current LAT LONG and ALT coordinates for this IMapLocatable
    /// </summary>
    /// <param name="locatable">the IMapLocatable to query </param>
    /// <returns>A NetworkLocation struct containing current LAT LONG and ALT coordinates</returns>
    public NetworkLocation GetMapCoords(IMapLocatable locatable) {
      // An unregistered locatable returns a default NetworkLocation rather than throwing.
      return _posStrategies.TryGetValue(locatable, out var strat)
        ? strat.GetLocation()
        : new NetworkLocation();
    }

    /// <summary>
    /// Returns the current LAT LONG and ALT coordinates as individual doubles.
    /// </summary>
    /// <param name="locatable">the IMapLocatable to query </param>
    /// <param name="lat">A reference to the latitude to update</param>
    /// <param name="lon">A reference to the longitude to update</param>
    /// <param name="alt">A reference to the Altitude to update</param>
    /// <param name="relAlt">A reference to the ground relative Altitude to update</param>
    public void GetMapCoords(IMapLocatable locatable,
      out double lat,
      out double lon,
      out double alt,
      out double relAlt) {
      if (_posStrategies.TryGetValue(locatable, out var strat))
        strat.GetLocation(out lat, out lon, out alt, out relAlt);
      else
        lat = lon = alt = relAlt = 0.0d;
    }

    /// <summary>
    /// Returns the current world position for this IMapLocatable
    /// </summary>
    /// <param name="locatable">the IMapLocatable to query </param>
    /// <returns>The world space position of the IMapLocatable</returns>
    public Vector3 GetWorldPosition(IMapLocatable locatable) {
      // This throws KeyNotFoundException for a locatable that is not registered, unlike
      // GetMapCoords.
      return _posStrategies[locatable].GetLocationWorld();
    }

    /// <summary>
    /// This function updates the World position of the IMapLocatable.
    /// </summary>
    /// <param name="locatable">An object that implements IMapLocatable</param>
    /// <param name="loc">The coordinates of the world position you wish these to resolve to.</param>
    public void UpdateLocation(IMapLocatable locatable, NetworkLocation loc) {
      // Latitude is clamped to ±85 degrees before it reaches the strategy, so a caller passing 90
      // gets 85. Web Mercator tiles stop near that latitude, and the scene projection has no
      // position at the poles.
      loc.Latitude = Math.Clamp(loc.Latitude, -85.0, 85.0);
      if (_posStrategies.TryGetValue(locatable, out var positionImpl))
        positionImpl.UpdateStrategy(loc);
    }

    /// <summary>
    /// Sets the Authority level of the IMapLocatable instance the auth target is still required in the case of
    /// auth level Server, in this case local is used instead 
    /// </summary>
    /// <param name="locatable">An IMapLocatable</param>
    /// <param name="target">The target transform for the locatable authority</param>
    /// <param name="auth">The authority level to set</param>
    /// <param name="updateJob">Should the controlling job know about this change</param>
    public void SetLocatableAuthority(IMapLocatable locatable,
      Transform target,
      LocationAuthority auth,
      bool updateJob = true) {
      // The first time a locatable is seen, None is never stored. GetLocatableAuthority still
      // reports None for it through its default.
      if (!_authTargets.ContainsKey(locatable)) {
        if (auth == LocationAuthority.None)
          return;

        _locatableAuth.Add(locatable, auth);
        _authTargets.Add(locatable, target);
      } else if (_locatableAuth[locatable] != auth ||
        _authTargets[locatable] != target) {
        _locatableAuth[locatable] = auth;
        _authTargets[locatable] = target;
      } else
        return;

      if (!updateJob)
        return;

      UpdateLocationJob(locatable);
    }

    /// <summary>
    /// Sets the Authority level of the IMapLocatable instance the auth target is still required in the case of
    /// auth level Server, in this case local is used instead 
    /// </summary>
    /// <param name="locatable">An IMapLocatable</param>
    /// <param name="auth">The authority level to set</param>
    public void SetLocatableAuthority(IMapLocatable locatable,
      LocationAuthority auth) {
      // Without a stored target, no authority is recorded here. UpdateLocationJob then finds no
      // entry and returns without doing anything.
      if (!_authTargets.TryGetValue(locatable, out var target)) {
        if (auth != LocationAuthority.Server)
          UpdateLocationJob(locatable);
        return;
      }

      SetLocatableAuthority(locatable, target, auth, true);
    }

    /// <summary>
    /// Gets the Authority level of the IMapLocatable instance
    /// </summary>
    /// <param name="locatable">An IMapLocatable</param>
    /// <returns>The authority level for the IMapLocatable</returns>
    public LocationAuthority GetLocatableAuthority(IMapLocatable locatable) {
      return _locatableAuth.GetValueOrDefault(locatable, LocationAuthority.None);
    }

    /// <summary>
    /// Gets the Authority Target of the IMapLocatable instance
    /// </summary>
    /// <param name="locatable">An IMapLocatable</param>
    /// <returns>The authority target for the IMapLocatable</returns>
    public Transform GetLocatableAuthTarget(IMapLocatable locatable) {
      // This throws for a locatable whose authority was never set.
      return _authTargets[locatable];
    }

    /// <summary>
    /// Converts a unity world position to a LAT LONG ALT coordinate.
    /// </summary>
    /// <param name="worldPos">A world space position vector3 that represents a point on the current Map</param>
    /// <returns>A NetworkLocation containing the coordinates for that point</returns>
    public NetworkLocation WorldToMapLocation(Vector3 worldPos) {
      var mapLoc = ActiveMap.Current.TransformWorldPointToLatLonAlt(worldPos);
      var loc = new NetworkLocation {
        Latitude = mapLoc.LatitudeInDegrees,
        Longitude = mapLoc.LongitudeInDegrees,
        Altitude = (float)mapLoc.AltitudeInMeters
      };
      return loc;
    }

    /// <summary>
    /// Converts a unity world position to a LAT LONG ALT coordinate.
    /// </summary>
    /// <param name="worldPos">A world space position vector3 that represents a point on the current Map</param>
    /// <param name="location">A reference to the Network Location you would like to overwrite</param>
    public void WorldToMapLocationNoAlloc(Vector3 worldPos,
      ref NetworkLocation location) {
      var mapLoc = ActiveMap.Current.TransformWorldPointToLatLonAlt(worldPos);
      // The fields are written in place so no new NetworkLocation is built. The altitude is
      // narrowed from double to float.
      location.Altitude = (float)mapLoc.AltitudeInMeters;
      location.Latitude = mapLoc.LatitudeInDegrees;
      location.Longitude = mapLoc.LongitudeInDegrees;
    }

    /// <summary>
    /// Converts a LAT LONG ALT coordinate to a unity world position
    /// </summary>
    /// <param name="loc">A Network Location Struct that points to a point on the current Map</param>
    /// <returns>The world space position of that point</returns>
    public Vector3 MapToWorldPosition(NetworkLocation loc) {
      return ActiveMap.Current.TransformLatLonAltToWorldPoint(loc);
    }

    /// <summary>
    /// Gets the transform used for updated WGS84 - Ellipsoidal Coordinates
    /// </summary>
    /// <param name="owner">An IMapLocatable object</param>
    /// <returns>A Unity Transform</returns>
    public Transform GetLocatableWGSTransform(IMapLocatable owner) {
      // This throws for a locatable that is not registered.
      return _posStrategies[owner].GetBackingTransform();
    }

    public Transform GetLocatableGRDTransform(IMapLocatable owner) {
      return _posStrategies[owner].GetSurfaceBackingTransform();
    }

    /// <summary>
    /// This function determines if and object is beneath the ground.
    /// </summary>
    /// <param name="locatable">An object that implements IMapLocatable</param>
    /// <returns>True if Object is beneath the ground, false otherwise.</returns>
    public bool IsBelowGround(IMapLocatable locatable) {
      return _posStrategies.TryGetValue(locatable, out var strat)
        && strat is not null
        && strat.IsBelowGround;
    }

    /// <summary>
    /// The IMapLocatable performs multiple transformations and the raw Lat Lon Height values
    /// must be transformed to use GPS values
    /// </summary>
    /// <param name="locatable">An IMapLocatable instance</param>
    /// <returns>The distance between Geoid and Ellipsoid</returns>
    public double GetElevationOffset(IMapLocatable locatable) {
      var locatablePos = locatable.MapCoords;
      // This is the geoid undulation at the locatable's current latitude and longitude. It is the
      // value that converts between ellipsoidal and geoid-relative heights, and it does not depend
      // on altitude.
      return GeoidHeights.Undulation(locatablePos.Latitude, locatablePos.Longitude);
    }

    /// <summary>
    /// Returns true if this object is within the managers dictionary and thus has been registered.
    /// </summary>
    /// <param name="locatable">An object implementing IMapLocatable that represents an object on the current Map</param>
    /// <returns>True if registered false otherwise</returns>
    public bool IsLocatableRegistered(IMapLocatable locatable) {
      return _posStrategies.ContainsKey(locatable);
    }

    /// <summary>
    /// Convenience getter for the current scaling ratio for the map (how many unity meters per map meter) 
    /// </summary>
    public double GetMapUnityToMapScale() {
      var current = ActiveMap.Current;
      // If there is no active map, the fallback ratio of 60 is used.
      var scale = current?.GetMapScalingRatio() ?? MapToUnityRatio;
      return scale;
    }

    public double GetMapUnityToMapScale(NetworkLocation loc) {
      return ActiveMap.Current.ComputeUnityToMapScaleRatio(loc);
    }

    public bool IsMapLocatableInitialized(IMapLocatable locatable) {
      return _posStrategies.TryGetValue(locatable, out var strat) &&
        strat.IsInitialized;
    }

    public bool IsMapLocatableInViewBounds(IMapLocatable locatable) {
      // Distances are compared only in the XZ plane, because VecFilter drops Y. A locatable counts
      // as in view if it lies within the magnitude of the map's dimensions of the map's origin.
      return Vector3.Distance(Vector3.Scale(GetWorldPosition(locatable), VecFilter),
        Vector3.Scale(ActiveMap.Current.transform.position, VecFilter)) <
        ActiveMap.Current
          .GetMapDimensions().magnitude;
    }

    #endregion

    #region Util

    private static readonly Vector3 VecFilter = new(1, 0, 1);

    private void UpdateLocationJob(IMapLocatable locatable) {
      // All three maps must hold the locatable. A locatable that has a strategy but whose
      // authority was never set (for example one registered with None) is skipped.
      if (!_posStrategies.TryGetValue(locatable, out var strat) ||
        !_authTargets.TryGetValue(locatable, out var authTarget) ||
        !_locatableAuth.TryGetValue(locatable, out var auth))
        return;

      // The job element is copied, changed and written back, then pushed to the scheduler.
      // Changing the copy alone would reach neither the map nor the scheduler.
      var jobData = _jobDataMap[locatable];
      jobData.posStrat = strat;
      jobData.authTarget = authTarget;
      jobData.authority = auth;
      _jobDataMap[locatable] = jobData;
      UpdateJobScheduler
        .UpdateJobData<LocationMapServiceJob,
          LocationMapServiceJob.LocationMapJobElement>(locatable.Owner, jobData);
    }

    #endregion
  }

  public static class LocationMapServiceExtensions {
    public static double GetSurfaceAltitudeAtLocation(
      this LocationMapService activeService,
      NetworkLocation loc) {
      var unityCoords = ActiveMap.Current.TransformLatLonAltToWorldPoint(loc);

      // Surface altitude is resolved only inside the CamHeightData box. Outside it, the input
      // altitude is returned unchanged, so callers cannot tell a measured surface height from a
      // fallback.
      if (CamHeightData.Instance.IsPositionInBox(unityCoords))
      {
          var camCoords = CamHeightData.Instance.WorldPosToAltPos(unityCoords);
          return activeService.WorldToMapLocation(camCoords).Altitude;
      }

      return loc.Altitude;
    }


    public static double GetSurfaceAltitudeAtLocation(
      this LocationMapService activeService,
      Location loc) {
      var unityCoords = activeService.MapToWorldPosition(loc);

      if (CamHeightData.Instance.IsPositionInBox(unityCoords))
      {
          var camCoords = CamHeightData.Instance.WorldPosToAltPos(unityCoords);
          return activeService.WorldToMapLocation(camCoords).Altitude;
      }

      return loc.Altitude;
    }

    public static Location GetSurfaceLocationAtLocation(
      this LocationMapService activeService,
      Location loc) {
      var unityCoords = activeService.MapToWorldPosition(loc);

      if (CamHeightData.Instance.IsPositionInBox(unityCoords))
      {
          var camCoords = CamHeightData.Instance.WorldPosToAltPos(unityCoords);
          var locationMetaData = activeService.WorldToMapLocation(camCoords);
          return locationMetaData;
      }

      // Outside the box the input location is returned as it is.
      return loc;
    }

    /// <summary>
    /// Convert unity meters to real world meters using Lat Lon Alt coordinates
    /// </summary>
    /// <param name="activeService">An instance of the Location Map Service</param>
    /// <param name="unityMeters">Meters in unity spacing</param>
    /// <returns>Meters converted to real world meters</returns>
    [ExcludeFromCoverage]
    public static float UnityMetersToRealWorldMeters(
      this LocationMapService activeService,
      float unityMeters) {
      // Without a service, this returns 1 whatever the input is, not a scaled value.
      if (activeService == null)
        return 1f;
      return unityMeters * (float)activeService.GetMapUnityToMapScale();
    }

    /// <summary>
    /// Convert real world meters to unity meters using Lat Lon Alt coordinates
    /// </summary>
    /// <param name="activeService">An instance of the Location Map Service</param>
    /// <param name="realMeters">Meters in real world spacing</param>
    /// <returns>Meters converted to unity meters</returns>
    [ExcludeFromCoverage]
    public static float RealWorldMetersToUnityMeters(
      this LocationMapService activeService,
      float realMeters) {
      // This is the inverse of UnityMetersToRealWorldMeters, dividing by the same ratio.
      return realMeters / (float)activeService.GetMapUnityToMapScale();
    }

    public static float GetZoomFromMetersAboveGround(
      this LocationMapService activeService,
      float meters) {
      if (meters <= 0f)
        meters = 1f;
      var solarCircumOfEarth = 30343288.0;
      var logVal = 2.0;
      // The zoom is -log2(meters / 30343288) - 0.5. For example, 1000 m gives log2(30343.288) ≈
      // 14.89, so zoom ≈ 14.39. A height of zero or less becomes 1 m first so the log stays
      // finite, and the result is clamped to the range 1 to 20.
      var zoom = (float)(-Math.Log(meters / solarCircumOfEarth, logVal) - 0.5f);
      return Mathf.Clamp(zoom, 1, 20);
    }

    /// <summary>
    /// Given the corners of a bounding box, calculate a zoom level that fits it
    /// </summary>
    /// <param name="activeService">An instance of the Location Map Service</param>
    /// <param name="longitude">Longitude of the first corner</param>
    /// <param name="latitude">Latitude of the first corner</param>
    /// <param name="otherLongitude">Longitude of the opposite corner</param>
    /// <param name="otherLatitude">Latitude of the opposite corner</param>
    /// <returns>A zoom level between 1 and 20</returns>
    public static float GetZoomForBoundingBox(
      this LocationMapService activeService,
      double longitude,
      double latitude,
      double otherLongitude,
      double otherLatitude) {
      // The distance is divided by 4 before the log, which raises the zoom by 2 compared with
      // using the full diagonal.
      var dist = ConversionHelper.GetDistanceBetweenLocations(longitude, latitude, otherLongitude,
          otherLatitude) /
        4.0f;
      // When both corners are the same point the distance is zero, which would make the log
      // infinite, so 1 is used instead.
      if (dist <= 0)
        dist = 1.0f;

      var solarCircumOfEarth = 30343288.0f;
      var logVal = 2;
      // This uses the same curve as GetZoomFromMetersAboveGround, applied to a quarter of the
      // corner-to-corner distance. For example, a 4000 diagonal becomes 1000 and gives zoom ≈
      // 14.39.
      var zoom = (float)(-Math.Log(dist / solarCircumOfEarth, logVal) - 0.5f);
      return Mathf.Clamp(zoom, 1, 20);
    }

    public static float GetZoomForBoundingBox(
      this LocationMapService activeService,
      Microsoft.Geospatial.GeoBoundingBox box) {
      return GetZoomForBoundingBox(activeService, box.BottomLeft.LongitudeInDegrees,
        box.BottomLeft.LatitudeInDegrees,
        box.TopRight.LongitudeInDegrees, box.TopRight.LatitudeInDegrees);
    }

    /// <summary>
    /// Moves a location slightly towards the map centre and raises it to the surface
    /// altitude if it lies beneath it.
    /// </summary>
    public static Location GetUniversalOffset(this Location originalLocation) {
      var originalPos =
        LocationMapService.Instance.MapToWorldPosition(originalLocation);
      var directBack =
        ActiveMap.Current.transform.position -
        originalPos;
      // Only the horizontal direction is kept, so the nudge toward the map centre never changes
      // height. If the point already sits on the map's centre axis, directBack is zero, Normalize
      // returns zero and the location is not moved.
      directBack.y = 0;
      // The point is nudged 0.1 world units toward the centre.
      var targetPos = originalPos + (Vector3.Normalize(directBack) * 0.1f);

      var loc = LocationMapService.Instance.WorldToMapLocation(targetPos);

      var surfaceAltAtPos =
        LocationMapService.Instance.GetSurfaceAltitudeAtLocation(loc);
      // The altitude is only ever raised, never lowered. A location already above the surface
      // keeps its own altitude.
      if (surfaceAltAtPos > loc.Altitude)
        loc.Altitude = (float)surfaceAltAtPos;

      return loc;
    }

    public static Location LerpLocations(this Location originalLocation,
      Location endLocation,
      float delta) {
      // This is component-wise linear interpolation. Delta is not clamped, so values outside 0 to
      // 1 extrapolate. Longitude is interpolated directly, so a pair crossing ±180 goes the long
      // way around.
      return new Location {
        Latitude =
          originalLocation.Latitude * (1f - delta) +
          endLocation.Latitude * delta,
        Longitude =
          originalLocation.Longitude * (1f - delta) +
          endLocation.Longitude * delta,
        Altitude =
          originalLocation.Altitude * (1f - delta) + endLocation.Altitude * delta,
        RelativeAltitude = originalLocation.RelativeAltitude * (1f - delta) +
          endLocation.RelativeAltitude * delta
      };
    }
  }
}
