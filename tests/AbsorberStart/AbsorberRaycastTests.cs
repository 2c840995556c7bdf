using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using _Absorber.Core.Utility.MathUtils;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using ActiveMap = _Absorber.Infrastructure.Maps.ActiveMap.ActiveMap;

namespace Tests.AbsorberStart
{
    /// <summary>030's canvas-to-texture raycaster in the host as `player absorber` starts it: a pointer on the UI panel that
    /// shows the map camera's texture hits the objects under it in the map's world.</summary>
    public partial class AbsorberStartTests
    {
        [Fact]
        public void APointerOnTheMapViewPanelHitsTheMapThroughTheCameraTexture()
        {
            var session = StartHostWithMap();
            var map = ActiveMap.Current;
            var centre = map.GetMapCenterWorldPoint();

            // A full-HD screen (an ARES start earlier in the process leaves 1280x720). The UI client's map camera renders into a
            // texture that the panel shows in its right three quarters.
            Screen.SetResolution(1920, 1080, false);
            var texture = new RenderTexture(1920, 1080, 24);
            var data = ScriptableObject.CreateInstance<CanvasToTextureRaycasterData>();
            data.PanelRect = new Rect(0, 0, 1920, 1080);
            data.RenderRect = new Rect(480, 0, 1440, 1080);
            data.TargetTexture = texture;

            var cameraObject = new GameObject("MapViewCamera");
            cameraObject.SetActive(false);
            cameraObject.transform.position = centre + new Vector3(0f, 2f, 0f);
            cameraObject.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
            var camera = cameraObject.AddComponent<Camera>();
            camera.targetTexture = texture;
            var raycaster = cameraObject.AddComponent<CanvasToTextureRaycaster>();
            SetInspector(raycaster, "canvasData", data);
            SetInspector(raycaster, "targetCamera", camera);
            // Markers (layer 8) rank half a metre nearer than the map and count only inside the terrain sampler's view.
            var priorities = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(typeof(CanvasToTextureRaycaster).GetNestedType("LayerPriority", BindingFlags.NonPublic)!));
            priorities.Add(Priority(1 << 0, 0f));
            priorities.Add(Priority(1 << 8, -0.5f));
            SetInspector(raycaster, "priorityList", priorities);
            SetInspector(raycaster, "layersWithBounds", (LayerMask)(1 << 8));
            cameraObject.SetActive(true);
            var eventSystem = new GameObject("EventSystem").AddComponent<EventSystem>();

            GameObject Marker(string name, Vector3 position)
            {
                var marker = GameObject.CreatePrimitive(PrimitiveType.Cube);
                marker.name = name;
                marker.layer = 8;
                marker.transform.position = position;
                marker.transform.localScale = Vector3.one * 0.05f;
                return marker;
            }
            var inside = Marker("Inside", centre + new Vector3(0.3f, 0.1f, 0.2f));
            var outside = Marker("Outside", centre + new Vector3(1.5f, 0.1f, 0f));
            session.RunUntil(() => false, 0.1);

            List<RaycastResult> PointAt(Vector3 world)
            {
                // The texture pixel that shows the point, then where the panel shows that pixel.
                var pixel = camera.WorldToScreenPoint(world);
                var pointer = new PointerEventData(eventSystem) { position = new Vector2(480 + pixel.x * 0.75f, pixel.y) };
                var results = new List<RaycastResult>();
                eventSystem.RaycastAll(pointer, results);
                return results;
            }

            // The marker inside the sampled map is hit before the map below it, its distance ranked half a metre nearer.
            var hits = PointAt(inside.transform.position);
            var marker = hits.FindIndex(h => h.gameObject == inside);
            var mapHit = hits.FindIndex(h => h.gameObject == map.gameObject);
            Assert.True(marker >= 0 && mapHit > marker, string.Join(", ", hits.Select(h => $"{h.gameObject.name} {h.distance}")));
            Assert.Same(raycaster, hits[marker].module);
            var origin = camera.ScreenPointToRay(camera.WorldToScreenPoint(inside.transform.position)).origin;
            Assert.Equal(Vector3.Distance(origin, hits[marker].worldPosition) - 0.5f, hits[marker].distance, 3);
            Assert.Equal(Vector3.Distance(origin, hits[mapHit].worldPosition), hits[mapHit].distance, 3);

            // A marker beyond the sampled map is not hit.
            Assert.DoesNotContain(PointAt(outside.transform.position), h => h.gameObject == outside);

            // Without the panel's rects (the map view is closed) nothing is hit.
            data.RenderRect = null;
            Assert.Empty(PointAt(inside.transform.position));
            Assert.Equal(0, session.Quit());
        }

        static object Priority(int mask, float offset)
        {
            var type = typeof(CanvasToTextureRaycaster).GetNestedType("LayerPriority", BindingFlags.NonPublic)!;
            var priority = Activator.CreateInstance(type)!;
            type.GetField("mask")!.SetValue(priority, (LayerMask)mask);
            type.GetField("offset")!.SetValue(priority, offset);
            return priority;
        }
    }
}
