// Own code (missing from the first commit, written from AbsorberOnlineMapsController's calls): steps a
// map move from the current centre and zoom to an end scene, frame by frame, optionally bowing out in zoom.
using System;
using _Absorber.Core.Maps.Absorber;
using Microsoft.Geospatial;
using Microsoft.Maps.Unity;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.OnlineMaps.Extern
{
    public class MapAnimationCalculator
    {
        public readonly struct MapEndScene
        {
            public MapEndScene(double lat, double lng, float zoom)
            {
                Latitude  = lat;
                Longitude = lng;
                Zoom      = zoom;
            }

            public double Latitude  { get; }
            public double Longitude { get; }
            public float  Zoom      { get; }
        }

        /// <summary>Seconds a move takes at timescale 1.</summary>
        const float BaseDuration = 1.5f;
        /// <summary>Most zoom levels a bow zooms out at its middle.</summary>
        const float MaxBowZoomOut = 6f;

        AnimationCurve        _curve;
        MapSceneAnimationKind _kind;
        LatLon                _start;
        LatLon                _end;
        float                 _startZoom;
        float                 _endZoom;
        float                 _timescale = 1f;
        float                 _progress;

        public bool IsFinished { get; private set; } = true;

        /// <summary>Sets the easing over 0..1; null uses a smooth step.</summary>
        public void SetCurve(AnimationCurve curve) => _curve = curve;

        public void Initialize(AbsorberMap map, MapEndScene end, float timescale, MapSceneAnimationKind kind)
        {
            var centre = map.GetMapCenterLatLong();
            _start     = new LatLon(centre.Latitude, centre.Longitude);
            _startZoom = map.GetZoomLevel();
            _end       = new LatLon(end.Latitude, end.Longitude);
            _endZoom   = end.Zoom;
            _timescale = timescale;
            _kind      = kind;
            _progress  = 0f;
            IsFinished = kind == MapSceneAnimationKind.None;
        }

        /// <summary>Moves the end point of a running move; the zoom only when one is given.</summary>
        public void UpdateAnimationEnd(LatLon end, float? zoom)
        {
            _end = end;
            if (zoom.HasValue)
                _endZoom = zoom.Value;
        }

        /// <summary>Advances by one frame and gives the zoom and centre for it.</summary>
        public void UpdateAnimation(ref float zoomLevel, ref LatLon position)
        {
            if (!IsFinished && _timescale > 0f)
                _progress = Mathf.Clamp01(_progress + Time.deltaTime * _timescale / BaseDuration);
            if (_timescale <= 0f || _kind == MapSceneAnimationKind.None)
                _progress = 1f;

            var t = _kind == MapSceneAnimationKind.Linear ? _progress
                    : _curve != null ? _curve.Evaluate(_progress)
                    : _progress * _progress * (3f - 2f * _progress);

            position = new LatLon(_start.LatitudeInDegrees + (_end.LatitudeInDegrees - _start.LatitudeInDegrees) * t,
                                  _start.LongitudeInDegrees + (_end.LongitudeInDegrees - _start.LongitudeInDegrees) * t);
            zoomLevel = _startZoom + (_endZoom - _startZoom) * t;

            if (_kind == MapSceneAnimationKind.Bow)
            {
                // The farther the move, the more the map zooms out at the middle of the arc.
                var span = Math.Max(Math.Abs(_end.LatitudeInDegrees - _start.LatitudeInDegrees),
                                    Math.Abs(_end.LongitudeInDegrees - _start.LongitudeInDegrees));
                var bow  = Mathf.Clamp((float)Math.Log(1.0 + span * 100.0, 2.0), 0f, MaxBowZoomOut);
                zoomLevel -= bow * 4f * t * (1f - t);
            }

            if (_progress >= 1f)
                IsFinished = true;
        }
    }
}
