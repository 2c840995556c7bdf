/*
 * Turns a pointer's screen position into a world point by casting a camera ray against a plane.
 * One path hits a horizontal plane at the camera height data's midpoint and converts the hit with
 * that same data. The other hits a plane lying on a given transform; it logs and returns null when
 * the transform is missing. Both return null when the ray misses the plane.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using _Absorber.Core.Services.Camera;
using _Absorber.Core.Singleton;
using _Absorber.Core.Extensions.Logging;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using System;
using ZLogger;

namespace _Absorber.Infrastructure.InputManager
{
    [AbsLog]
    public static class InputExtensions
    {
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger("InputExtensions"));
        private static ILogger Logger => _loggerLazy.Value;
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // The Lazy is replaced only when a logger already exists from an earlier run, so the
            // next access fetches a fresh logger.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger("InputExtensions"));
            }
        }
        public static Vector3? GetMapPositionOnMouse(Pointer current, Camera mainCamera)
        {
            // The pointer's Vector2 screen position widens to a Vector3 with z set to 0.
            return GetMapMouseHit(current.position.ReadValue(), mainCamera);
        }

        public static Vector3? GetMousePositionOnPlane(Vector3 position, Transform mapTransform, Camera mainCamera)
        {
            if (mapTransform == null)
            {
                Logger.ZLogError($"Failed to get plane position on Mouse!");
                return null!;
            }

            var ray = mainCamera.ScreenPointToRay(position);
            var plane = new Plane(mapTransform.up, mapTransform.position);

            if (plane.Raycast(ray, out var distance))
            {
                return ray.GetPoint(distance);
            }

            return null;
        }

        private static Vector3? GetMapMouseHit(Vector3 mousePosition, Camera mainCamera)
        {
            var ray = mainCamera.ScreenPointToRay(mousePosition);

            // The plane faces up and passes through the Y midpoint from the camera height data. A
            // hit is returned through WorldPosToAltPos, not as the raw ray point.
            var plane = new Plane(Vector3.up, ScriptableObjectSingleton<CamHeightData>.Instance.GetMidpointInWorldY());

            if (plane.Raycast(ray, out var distance) && distance > 0)
            {
                return ScriptableObjectSingleton<CamHeightData>.Instance.WorldPosToAltPos(ray.GetPoint(distance));
            }
            return null;
        }
    }
}
