/*
 * Drives the severity outline of a map object. Init gathers the MeshOutline and MeshSmoother
 * components on the object's non-UI mesh renderers, smooths their normals and turns the outlines
 * off. SetAura applies a material to MyMeshOutline. It then either shows the outlines steadily or,
 * for a critical state on an active object, starts one async loop that flips them. The loop stops
 * through a shared flag plus a cancellation source that is swapped for a fresh one, and OnDisable
 * stops it too. Init must run before SetAura, because the outline list stays empty until then.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using _Absorber.Core.Events;
using _Absorber.Infrastructure.AbsorberApp.Model;
using _Absorber.Infrastructure.Devices.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.SeveritySwapper.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using Cysharp.Threading.Tasks;
using Microsoft.MixedReality.Toolkit.Utilities;
using Sirenix.OdinInspector;
using UnityEngine;

namespace _Absorber.App.Components.SeverityTe
{
    [CreateAssetMenu(fileName = "SeveritySwapper", menuName = "ScriptableObjects/Factory/DeviceComponents/SeveritySwapper", order = 1)]
    public class ServerityComponent : MapLocatableComponent
    {
        public float BlinkTime = 1;
        
        public Material OutlineMat;
        
        public override void InitComponent(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable universalDevice)
        {
            var absorberModel = universalDevice.RenderContainer.GetComponentInChildren<AbsorberModel>();
            var LOD0 = absorberModel.LodGroup;
        }
        
    }
    
    public class SeveritySwapper: SeveritySwapperBase
    {
        private const float BlinkIntervalSeconds = 1;

        private bool _isBlinking = false;
        [SerializeField]
        private List<MeshRenderer> _renderers = new List<MeshRenderer>();
        /// <summary>
        /// Filled by Init from the renderers; renderers without the component are skipped.
        /// </summary>
        private List<MeshSmoother> _meshSmoothers = new List<MeshSmoother>();
        private List<MeshOutline> _meshOutlines = new List<MeshOutline>();
        public MeshOutlineHierarchy MyMeshOutline;

        private const string UILayer = "UI";

        /// <summary>
        /// Shared by every blink loop from this component. StopBlinking cancels and replaces it, so
        /// a loop holding an old token exits even after a newer loop has set _isBlinking back to
        /// true.
        /// </summary>
        CancellationTokenSource cts = new CancellationTokenSource();

        public void Init()
        {
            if (MyMeshOutline == null)
            {
                MyMeshOutline = GetComponent<MeshOutlineHierarchy>();
            }
            
            
            base.BlinkInterval = BlinkIntervalSeconds;
            if (_renderers.Count == 0)
            {
                // Only used when none were assigned in the inspector; renderers on the UI layer
                // are left out, so their outlines are never toggled.
                _renderers = GetComponentsInChildren<MeshRenderer>().Where(x => x.gameObject.layer != LayerMask.NameToLayer(UILayer)).ToList();
            }

            foreach (var renderer in _renderers)
            {
                var gms = renderer.GetComponent<MeshSmoother>();
                if(gms != null)
                {
                    _meshSmoothers.Add(gms);
                }

                var meshOutline = renderer.GetComponent<MeshOutline>();
                if (meshOutline != null)
                {
                    _meshOutlines.Add(meshOutline);
                }
            }

            foreach (var gms in _meshSmoothers)
            {
                gms?.SmoothNormals();
            }

            SetOutlineEnabled(false);
        }
        
        private void OnDisable()
        {
            // After disabling, the cancelled source is replaced, so SetAura with a critical state
            // can blink again once the object is re-enabled.
            StopBlinking();
        }
        
        public override void SetAura(Material color, bool isCrit, bool isNotified)
        {
            SetAuraColor(color);
            // gameObject tests as false once the object is destroyed, so a destroyed swapper
            // always takes the non-critical path.
            if (isCrit && gameObject)
            {
                // Blinking starts only while the object is active. The source is always live
                // here, because StopBlinking replaces it as soon as it is cancelled.
                if (isActiveAndEnabled)
                {
                    SetAuraCritical(isNotified);
                }
            }
            else
            {
                StopBlinking();
                
                SetOutlineEnabled(isNotified);
            }
        }

        /// <summary>
        /// Ends the blink loop and replaces the cancelled source with a fresh one. Nothing is
        /// registered on the token, so the order of these steps is not observable.
        /// </summary>
        private void StopBlinking()
        {
            _isBlinking = false;
            cts.Cancel();
            cts = new CancellationTokenSource();
        }

        public override void SetAuraWidth(float width)
        {
            MyMeshOutline.OutlineWidth = width;
        }

        private void SetAuraCritical(bool isNotified)
        {
            SetOutlineEnabled(isNotified);
            if (!_isBlinking)
            {
                // A repeated critical call while a loop runs only refreshes the colour and outline
                // state; no second loop is started.
                Blink(cts.Token).Forget();
            }
        }

        /// <summary>
        /// Runs synchronously up to its first await, so the first pass turns the outlines off at
        /// once: off at 0 s, on at 1 s, off at 2 s. The token is only checked between delays, so a
        /// stop lands up to a second later, and passes made while inactive skip a toggle without
        /// resetting the phase.
        /// </summary>
        private async UniTaskVoid Blink(CancellationToken token)
        {
            var isAura = false;
            _isBlinking = true;
            while (_isBlinking && !token.IsCancellationRequested)
            {
                if (isActiveAndEnabled)
                {
                    SetOutlineEnabled(isAura);
                    isAura = !isAura;
                }
                await UniTask.Delay(System.TimeSpan.FromSeconds(1));
            }
        }

        private void SetAuraColor(Material color)
        {
            MyMeshOutline.OutlineMaterial = color;
        }

        /// <summary>
        /// Toggles the per-renderer MeshOutline components; the colour and width are set on
        /// MyMeshOutline instead.
        /// </summary>
        private void SetOutlineEnabled(bool auraStatus)
        {
            foreach (var meshOutline in _meshOutlines)
            {
                meshOutline.enabled = auraStatus;
            }
        }
    }
}
