/*
 * Defines the base for networked map tools that track interaction by hand and stop the map from
 * scrolling while the user holds a tool. On network spawn it waits up to five seconds for an
 * active map and then caches the scroll controller found beside it. The start and end calls raise
 * events that subclasses subscribe to. Subclasses provide placement through the two Relocate
 * overloads and expose a map locatable.
 */
using System ;
using _Absorber.Core.Maps.Locations ;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Network.Utils ;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Maps.MapSDK.MapController.Abstract;
using _Absorber.Infrastructure.Managers.Connection;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Request;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Managers.Network.MapLocatable;
using Cysharp.Threading.Tasks;
using HtmlAgilityPack;
using JobIt;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.SceneManagement;
using UnityEngine.XR.Hands;

namespace _Absorber.Infrastructure.Managers.Network.Tools
{
    public abstract class AbsorberTool : AbsNetworkBehaviour
    {
        MapScrollControllerBase _scrollController ;

        public delegate void Interact(Handedness handedness) ;

        public event Interact StartInteraction ;
        public event Interact EndInteraction ;
        
        public abstract UniversalMapLocatable GetMapLocatable() ;

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            
            UniTask.Void(async () =>
            {
                // WaitUntil is cancelled when the object is destroyed; if the timeout fires first,
                // ContinueWith yields null and later interactions skip the scrolling block
                // entirely.
                _scrollController = await UniTask.WaitUntil(
                                (() => global::_Absorber.Infrastructure.Maps.ActiveMap.ActiveMap.Current != null),
                                cancellationToken: destroyCancellationToken
                            )
                            .TimeoutWithoutException(TimeSpan.FromSeconds(5))
                            .ContinueWith((isTimedOut) => isTimedOut ? null : 
                                    global::_Absorber.Infrastructure.Maps.ActiveMap.ActiveMap.Current.transform.parent.GetComponentInChildren<MapScrollControllerBase>()
                                    );
            });


        }
        public abstract void Relocate(Location location) ;
        public abstract void Relocate(Vector3 position) ;

        /// <summary>
        /// Handlers run first, then scrolling is blocked; with no cached controller only the event
        /// fires.
        /// </summary>
        public void OnStartInteraction(Handedness handedness) 
        {
            StartInteraction?.Invoke(handedness);
            if (_scrollController != null)
                _scrollController.ScrollingBlocked = true ;
        }
        
        
        public void OnEndInteraction(Handedness handedness) 
        {
            // Scrolling is unblocked before handlers run, so a handler that despawns the tool
            // cannot leave the map stuck unscrollable.
            if (_scrollController != null)
                _scrollController.ScrollingBlocked = false ;
            
            EndInteraction?.Invoke(handedness);
        }
        

    }
}
