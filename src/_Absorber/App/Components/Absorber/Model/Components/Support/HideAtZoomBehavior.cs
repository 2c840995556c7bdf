/*
 * Shows or hides a RenderLayerElement depending on the active map's zoom level. Init sets the
 * element's status right away and registers it once with a private singleton. The singleton's loop
 * recomputes visibility every frame and calls SetElementStatus only when the result changes.
 * Withdraw runs on OnDestroy and KillableDestroy and removes the registration, so a pooled object
 * can register again on KillableStart, which reruns Awake. With autoInit set, Awake initializes
 * from the serialized element and default zoom.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Testing;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.Network.Render;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Maps.ActiveMap;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

namespace _Absorber.App.Components.Absorber.Model.Components.Support
{
    public class HideAtZoomBehavior : SerializedMonoBehaviour, IKillableComponent
    {
        [SerializeField]
        private float defaultZoom = 12f;

        [SerializeField]
        private RenderLayerElement targetElement;

        [SerializeField]
        private bool autoInit;

        /// <summary>
        /// When true, the comparison is inverted so the element shows below the cutoff zoom instead
        /// of above it.
        /// </summary>
        [SerializeField]
        private bool hideAboveZoom;

        /// <summary>
        /// Guards against double registration, because Init can run again from KillableStart or
        /// from an explicit call after Awake.
        /// </summary>
        private bool _isRegistered;

        private void Awake()
        {
            if (autoInit && targetElement != null)
            {
                Init(targetElement, defaultZoom, hideAboveZoom);
            }
        }

        void IKillableComponent.KillableStart()
        {
            Awake();
        }

        void IKillableComponent.KillableDestroy()
        {
            Withdraw();
        }

        private void OnDestroy()
        {
            Withdraw();
        }

        public void Init(UniversalMapLocatable owner, float zoom, bool reversed = false)
        {
            if (PlatformUtils.IsRunningHeadless) return;
            
            if (owner.PrimaryRenderLayerElement == null) return;

            Init(owner.PrimaryRenderLayerElement, zoom, reversed);
        }

        private void Init(RenderLayerElement element, float zoom, bool reversed = false)
        {
            // With no valid map, nothing is set and nothing is registered, so the element is not
            // tracked until Init runs again.
            if (ActiveMap.IsInvalid)
            {
                return;
            }

            // Example: a cutoff of 12 and a map zoom of 14 give render true, and reversed turns it
            // to false. At exactly 12, render is false here, so reversed makes it true.
            var render = ActiveMap.Current.GetZoomLevel() > zoom;
            if (reversed)
            {
                render = !render;
            }

            element.SetElementStatus(render, this);
            //If it is already registered, it is unnecessary to run the code beneath this
            if (_isRegistered) return;

            ZoomSingleton.Instance.Register(this, element, render, zoom, reversed);
            _isRegistered = true;
        }

        private void Withdraw()
        {
            if (!_isRegistered) return;
            ZoomSingleton.Instance.Remove(this);
            _isRegistered = false;
        }

        private class ZoomSingleton
        {
            public struct Data : IEquatable<Data>
            {
                public MonoBehaviour Owner;
                public RenderLayerElement Element;
                public bool ShouldRender;
                public float CutoffZoom;
                public bool Reversed;

                public bool Equals(Data other)
                {
                    // Equality compares only Owner, so Remove can match an entry using a Data that
                    // holds just the owner. List.Remove uses this IEquatable implementation and
                    // removes only the first match.
                    return Owner.Equals(other.Owner);
                }
            }

            private float _currentZoom;
            [UsedImplicitly]
            private class Nested
            {
                // ReSharper disable once InconsistentNaming
                internal static ZoomSingleton instance = new();

                /// <summary>
                /// Runs once when play starts, after the first scene loads, and replaces the
                /// instance so the list and the loop are fresh for that session.
                /// </summary>
                [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
                private static void PlaymodeInit()
                {
                    instance = new ZoomSingleton();
                }
            }

            private readonly List<Data> _zoomList = new();

            private ZoomSingleton()
            {
                // The constructor starts the per-frame loop, so creating the instance is enough to
                // begin polling.
                MainLogic().Forget();
            }

            public static ZoomSingleton Instance => Nested.instance;

            public void Register(MonoBehaviour owner, RenderLayerElement element, bool shouldRender, float cutoff,
                bool reversed = false)
            {
                var data = new Data() { Owner = owner, Element = element, ShouldRender = shouldRender, CutoffZoom = cutoff, Reversed = reversed };
                _zoomList.Add(data);
            }

            public void Remove(MonoBehaviour owner)
            {
                _zoomList.Remove(new Data() { Owner = owner });
            }

            private async UniTaskVoid MainLogic()
            {
                while (Application.isPlaying)
                {
                    // Falls back to zoom 20 when there is no current map.
                    _currentZoom = ActiveMap.Current?.GetZoomLevel() ?? 20;

                    for (var i = 0; i < _zoomList.Count; i++)
                    {
                        // Data is a struct, so the entry is copied out, updated by ref and written
                        // back. Updating the copy alone would lose the new ShouldRender.
                        var data = _zoomList[i];
                        HideLogic(ref data);
                        _zoomList[i] = data;
                    }

                    await UniTask.NextFrame();
                }
            }

            private void HideLogic(ref Data data)
            {
                var render = data.Reversed ? _currentZoom < data.CutoffZoom : _currentZoom > data.CutoffZoom;

                // extra check to prevent an unnecessary spatial update
                if (data.ShouldRender == render) return;

                // A missing element is skipped, but ShouldRender still records the new state, so
                // the change is not retried on later frames.
                if (data.Element != null)
                {
                    data.Element.SetElementStatus(render, data.Owner);
                }

                data.ShouldRender = render;
            }
        }
    }
}
