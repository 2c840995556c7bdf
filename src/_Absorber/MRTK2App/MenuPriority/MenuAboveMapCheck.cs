/*
 * Pushes a menu back above the ground once the user finishes dragging it by its header bar. Awake
 * finds the header bar and caches half the back plate's height. With forceRoot set, it also
 * detaches the object from its parent once the scene is ready. OnEnable and OnDisable tie the
 * header bar's drag-end event to the ground check. The check tests the plate's lower edge against
 * CamHeightData; when that edge is below ground, it asks the MenuPriorityHandler on the same
 * object to lerp the menu upward.
 */
using System;
using _Absorber.App.Components.UI.Menu.Settings_Menu;
using _Absorber.Core.Extensions.Logging;
using Cysharp.Threading.Tasks;
using _Absorber.Core.Services.Camera;
using _Absorber.Infrastructure.Managers.Scenes;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using UnityEngine.Serialization;
using ZLogger;

namespace _Absorber.MRTK2App.MenuPriority
{
    [AbsLog]
    public class MenuAboveMapCheck : MonoBehaviour
    {
        [SerializeField] private MeshRenderer backPlate;
        [FormerlySerializedAs("HeaderBar")] [SerializeField] private AbsorberHeaderBar headerBar;
        
        private MenuPriorityHandler _menuPriorityHandler;

        /// <summary>
        /// Extra world-space clearance added on top of the distance needed to lift the plate's
        /// lower edge to the ground.
        /// </summary>
        private const float MoveBy = 0.05f;
        //this needs to be divided, since the lerp only moves the middle of the menu
        private const int PlateDivider = 2;
        
        private float _centerOffset;
        
        [SerializeField] private bool forceRoot = true;

        private void Awake()
        {
            TryGetComponent(out _menuPriorityHandler);
            // `is null` skips Unity's overloaded equality, so only an unassigned reference starts
            // the child search; the `==` check below also catches a destroyed object.
            if (headerBar is null)
            {
                headerBar = GetComponentInChildren<AbsorberHeaderBar>();
            }

            if (headerBar == null)
            {
                Logger.Error(this, $"Failed to find AbsorberHeadBar in {gameObject.name}!");
            }
            
            if(forceRoot)
            {
                MoveToRoot().Forget();
            }
            
            // Half the plate's local y scale, used as the distance from the plate's centre to its
            // lower edge.
            _centerOffset = backPlate.transform.localScale.y/2;

        }

        private void OnEnable()
        {
            headerBar.ManipulationEnd += OnHeaderManipulationEnd;
        }

        private void OnDisable()
        {
            headerBar.ManipulationEnd -= OnHeaderManipulationEnd;
        }

        private void OnHeaderManipulationEnd()
        {
            CheckIfInsideMap();
        }

        private void CheckIfInsideMap()
        {
            var meshCenter = backPlate.transform.position;
            meshCenter.y -= _centerOffset;
            if (CamHeightData.Instance.IsAboveGround(meshCenter))
            {
                return;
            }


            var groundPos =
                CamHeightData.Instance.WorldPosToAltPos(backPlate.transform.position);
            
            // Example: plate centre at y 1.00, returned ground y 1.02 and _centerOffset 0.1 give
            // 0.12, so the menu is asked to rise 0.17.
            var yDistFromCenter = Math.Abs(groundPos.y - backPlate.transform.position.y) + _centerOffset;
            
            _menuPriorityHandler?.MoveMenuByAmount(0f, yDistFromCenter + MoveBy);
        }

        private async UniTaskVoid MoveToRoot()
        {
            // The wait ends early when the component is destroyed, and the check below then skips
            // the reparenting.
            await UniTask.WaitUntil(() => SceneTransitionManager.Instance?.IsSceneReady() ?? false,
                cancellationToken: destroyCancellationToken);
            if (destroyCancellationToken.IsCancellationRequested)
            {
                return;
            }

            // Setting parent to null keeps the world position, so the menu stays where it is but
            // no longer follows its former parent.
            transform.parent = null;
        }

        #region Logger

        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<MenuAboveMapCheck>);
        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Runs at the start of each play session, so when statics survive without a domain reload,
        /// a logger created in an earlier session is replaced.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<MenuAboveMapCheck>);
            }
        }

        #endregion
    }
}
