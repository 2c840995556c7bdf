/*
 * Keeps a set of alignment objects hidden until a ZED camera becomes ready, and shows an error
 * object while the camera reports grab errors. OnEnable starts three UniTask loops. One hides the
 * alignment objects at frame end unless the camera is already ready, one waits for the shared
 * isReady flag, and one watches the manager's grab error. The manager's ready and disconnect
 * events also write isReady. ZedReady re-enables the objects and raises the completion event.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using sl;
using UnityEngine;
using UnityEngine.Events;
using Sirenix.Serialization;
using Sirenix.OdinInspector;
using UnityEngine.Serialization;

namespace Plugins
{
    public class ZedReadyCheck : SerializedMonoBehaviour
    {
        [SerializeField] private ZEDManager manager;
        [SerializeField] private GameObject[] alignmentComponents;
        [SerializeField] private GameObject errorObject;
        [SerializeField] private UnityEvent OnReadyCheckBegin;
        [SerializeField] private UnityEvent OnReadyCheckCompleted;
        
        private bool isReady;
        private bool isDisconnected = true;
        private CancellationTokenSource _enableCts;
        private CancellationTokenSource _errorCts;
        private int _timeoutMs = 10000;
        private const int ConnectTimeoutSeconds = 5;


        /// <summary>
        /// Subscribing in Awake and unsubscribing in OnDestroy keeps the handlers attached across
        /// disable and enable cycles.
        /// </summary>
        private void Awake()
        {
            if (manager == null)
                return;

            manager.OnZEDDisconnected += Manager_OnZEDDisconnected;
            manager.OnZEDReady += Manager_OnZEDReady;
        }

        private void OnDestroy()
        {
            if (manager == null)
                return;

            manager.OnZEDDisconnected -= Manager_OnZEDDisconnected;
            manager.OnZEDReady -= Manager_OnZEDReady;
            _enableCts?.Cancel();
        }
        public void OnEnable()
        {
            if (manager == null)
                return;

            try
            {
                // Without the native plugin, the camera manager is switched off and completion is
                // raised at once, so listeners are not left waiting.
                if (!ZEDCamera.CheckPlugin())
                {
                    manager.gameObject.SetActive(false);
                    OnReadyCheckCompleted?.Invoke();
                    return;
                }

                // Seeding from the manager lets an already-ready camera pass the first poll, and
                // it stops SetupZedLoader from hiding anything.
                isReady = manager.IsZEDReady;
                // Both sources are linked to destruction, so destroying the object ends the loops.
                // They are kept separate so that readiness can stop without stopping error
                // monitoring.
                _enableCts = CancellationTokenSource.CreateLinkedTokenSource(destroyCancellationToken);
                _errorCts = CancellationTokenSource.CreateLinkedTokenSource(destroyCancellationToken);
                SetupZedLoader().Forget();
                ErrorTimeout(_errorCts.Token).Forget();
                AwaitZedReady(_enableCts.Token).Forget();
            }
            catch (Exception e)
            {
                // A failure during setup still raises completion before the whole object is
                // removed.
                Debug.LogError(e);
                OnReadyCheckCompleted?.Invoke();
                Destroy(gameObject);
            }
        }

        public void OnDisable()
        {
            // Completion is raised on every disable, whether or not the camera became ready, and
            // error monitoring stops.
            OnReadyCheckCompleted?.Invoke();
            _errorCts?.Cancel();
        }

        private async UniTaskVoid HideAfterTimeout(CancellationToken token)
        {
            await UniTask.Delay(_timeoutMs, cancellationToken: token);

            if (!isReady)
                gameObject.SetActive(false);
        }
        
        private async UniTaskVoid ErrorTimeout(CancellationToken token)
        {
            await UniTask.NextFrame(token);
            // Startup timeout (runs once)
            var startupResult = await UniTask.WaitUntil(() => manager.ZEDGrabError == ERROR_CODE.SUCCESS, cancellationToken: token).TimeoutWithoutException(TimeSpan.FromSeconds(ConnectTimeoutSeconds));

            // TimeoutWithoutException gives true when five seconds pass before the grab error
            // returns to SUCCESS, so this branch means the start failed.
            if (startupResult)
            {
                Debug.Log("ZED ERROR: Failed to start up zed");
            }

            // Monitor for errors
            while (!token.IsCancellationRequested && Application.isPlaying)
            {
                // Codes ordered above SUCCESS count as errors, except code 33, which is excluded.
                if (manager.ZEDGrabError > ERROR_CODE.SUCCESS && manager.ZEDGrabError != (ERROR_CODE)33)
                {
                    Debug.Log($"ZED ERROR! {manager.ZEDGrabError}");
                    errorObject.SetActive(true);
                    isReady = false;

                    // Wait for error to clear or timeout
                    var errorCleared = UniTask.WaitUntil(() => manager.ZEDGrabError == ERROR_CODE.SUCCESS, 
                        cancellationToken: token);
                    var errorTimeout = UniTask.Delay(ConnectTimeoutSeconds * 1000, cancellationToken: token);

                    // The loop resumes on whichever comes first, the error clearing or five
                    // seconds passing. For example, an 8-second error hides the error object at 5
                    // s, then the continue re-enters this branch at once and shows it again.
                    await UniTask.WhenAny(errorCleared, errorTimeout);

                    if (token.IsCancellationRequested) return;

                    errorObject.SetActive(false);

                    // If still in error after timeout, check again
                    if (manager.ZEDGrabError != ERROR_CODE.SUCCESS)
                       continue;

                    isReady = manager.IsZEDReady;
                    Debug.Log("Zed Recovered From Error!");
                    gameObject.SetActive(true);
                }

                await UniTask.Delay(200, cancellationToken: token);
            }
        }
        
        private async UniTaskVoid AwaitZedReady(CancellationToken token)
        {
            OnReadyCheckBegin?.Invoke();
            // This polls each frame until OnEnable or Manager_OnZEDReady sets the flag. Cancelling
            // _enableCts ends the wait without calling ZedReady.
            await UniTask.WaitUntil(() => isReady, cancellationToken: token);
            ZedReady();
        }

        private async UniTaskVoid SetupZedLoader()
        {
            // This runs after the current frame's late update, then hides the error object and,
            // unless the camera is ready, the alignment objects.
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
            errorObject.SetActive(false);
            if (isReady)
                return;
            foreach (var item in alignmentComponents)
            {
                item.SetActive(false);
            }
        }

        private void ZedReady()
        {
            // Cancelling first stops AwaitZedReady, so when this is reached through the ready
            // event, the waiting loop does not run it a second time.
            _enableCts.Cancel();
            OnReadyCheckCompleted?.Invoke();
            foreach (var item in alignmentComponents)
            {
                item.SetActive(true);
            }
        }
        private void Manager_OnZEDReady()
        {
            // The flag check keeps a repeated ready event from re-raising completion.
            if (!isReady)
            {
                ZedReady();
            }

            isReady = true;
            isDisconnected = false;
        }
        private void Manager_OnZEDDisconnected()
        {
            isDisconnected = true;
            // Clearing the flag lets a later ready event run ZedReady again and re-show the
            // alignment objects.
            isReady = false;
            Debug.Log("Zed Disconnect Event");
        }

    }
}
