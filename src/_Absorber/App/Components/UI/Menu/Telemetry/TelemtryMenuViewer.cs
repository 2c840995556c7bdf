/*
 * Telemetry menu for a device. On enable it waits for the loading bar to open, then subscribes to
 * the base menu's timeout, display and hide events and to the owner's freeze and unfreeze lens
 * events, and binds each child icon group's label to a message receiver on the owning device.
 * Display and hide set animator parameters, while the timeout callback turns the remaining time
 * into loading-bar progress. Freeze and unfreeze retarget every child solver to the pip or render
 * transform. OnDisable undoes all these subscriptions, including the per-receiver handlers kept in
 * a list, then closes the bar.
 */
using _Absorber.App.Components.Generic.Telemetry;
using _Absorber.App.Components.UI.Menu.Device_Info_Menu;
using _Absorber.Core.Events.Absorber;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.EmptyMessage;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Unity;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Request;
using _Absorber.Infrastructure.Utility;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using UnityEngine;
using EventType = _Absorber.Core.Events.EventType;

namespace _Absorber.App.Components.UI.Menu.Telemetry
{
    public class TelemtryMenuViewer : GenericTelemetryMenu
    {
        /// <summary>
        /// Hashed once so animator calls skip the string-to-id lookup each time.
        /// </summary>
        private static readonly int MenuOpen = Animator.StringToHash("MenuOpen");
        private static readonly int OpenMenu = Animator.StringToHash("OpenMenu");
        private static readonly int CloseMenu = Animator.StringToHash("CloseMenu");

        private Animator _animator;

        /// <summary>
        /// Found among the parents in Awake; PopulateDataBinding also casts it to UniversalDevice,
        /// so the owner must be of that type.
        /// </summary>
        private UnityDevice _owner;
        [SerializeField] private ProgressIndicatorLoadingBar loadingBar;
        /// <summary>
        /// Each entry removes one OnValueChanged handler added by PopulateDataBinding; OnDisable
        /// runs and clears them so re-enabling does not stack duplicate handlers.
        /// </summary>
        private readonly List<System.Action> _valueChangedUnbinders = new List<System.Action>();

        private void Awake()
        {
            _owner = GetComponentInParent<UnityDevice>();
            _animator = GetComponent<Animator>();
        }

        /// <summary>
        /// The subscriptions below happen only after the bar finishes opening, so events raised
        /// during the opening are not handled.
        /// </summary>
        private async void OnEnable()
        {
            // Open Loading bar
            await loadingBar.OpenAsync().AsUniTask().AttachExternalCancellation(destroyCancellationToken)
                .SuppressCancellationThrow();
            // SuppressCancellationThrow turns cancellation into a result instead of an exception,
            // so this check is what stops setup once the object is being destroyed.
            if (destroyCancellationToken.IsCancellationRequested) return;

            TimeoutDurationChanged += TelemtryMenuViewer_WhileMenuDisplayed;
            OnDisplayMenu += TelemtryMenuViewer_OnDisplayMenu;
            OnHideMenu += TelemtryMenuViewer_OnHideMenu;

            _owner.EventHandler.SubscribeToEvent(EventType.UI_FreezeLens, UpdatePipLocation);
            _owner.EventHandler.SubscribeToEvent(EventType.UI_UnFreezeLens, UpdateRenderlocation);

            PopulateDataBinding();
        }

        private void PopulateDataBinding()
        {
            // Inactive children are included, and every label starts as "N/A" so items left
            // unbound or unmatched keep showing it.
            var viewModels = GetComponentsInChildren<IconGroupViewController>(true);
            foreach (var item in viewModels)
            {
                item.MainLabelText = "N/A";

                if (item.TypeBinding == null || item.TypeBinding.BindedType == null) continue;

                // A binding to EmptyMessageReceiver shows the device id without its prefix instead
                // of receiver data.
                if (item.TypeBinding.BindedType.Equals(typeof(EmptyMessageReceiver)))
                {
                    item.MainLabelText = _owner.GetDeviceIdWithoutPrefix();
                    continue;
                }

                // Takes the first component of the bound type found under the owner's message
                // handler container.
                var receiver =
                    ((_Absorber.Infrastructure.Managers.MapLocatables.Devices.Universal.UniversalDevice)_owner).MessageHandlerContainer.GetComponentInChildren(item.TypeBinding.BindedType);
                // Items with no matching receiver, or whose bound type does not derive from
                // DeviceMessageReceiver, keep "N/A".
                if (receiver == null || !item.TypeBinding.BindedType.IsSubclassOf(typeof(DeviceMessageReceiver)))
                    continue;

                var messageReceiver = receiver as DeviceMessageReceiver;
                // The receiver is expected to implement IBindableData, whose Print supplies the
                // label text.
                var bindableData = messageReceiver as IBindableData;

                item.MainLabelText = bindableData.Print();

                // The handler captures this item so later receiver updates rewrite its label; it is
                // added on every OnEnable and removed in OnDisable.
                void OnReceiverValueChanged()
                {
                    var bindableData = messageReceiver as IBindableData;
                    item.MainLabelText = bindableData.Print();
                }

                messageReceiver.OnValueChanged += OnReceiverValueChanged;
                _valueChangedUnbinders.Add(() => messageReceiver.OnValueChanged -= OnReceiverValueChanged);
            }
        }


        private async void OnDisable()
        {
            // Runs before the other unsubscriptions so no receiver update can write to a label
            // after disabling.
            foreach (var unbind in _valueChangedUnbinders) unbind();
            _valueChangedUnbinders.Clear();

            TimeoutDurationChanged -= TelemtryMenuViewer_WhileMenuDisplayed;
            OnDisplayMenu -= TelemtryMenuViewer_OnDisplayMenu;
            OnHideMenu -= TelemtryMenuViewer_OnHideMenu;

            _owner.EventHandler.UnsubscribeToEvent(EventType.UI_FreezeLens, UpdatePipLocation);
            _owner.EventHandler.UnsubscribeToEvent(EventType.UI_UnFreezeLens, UpdateRenderlocation);

            try
            {
                // Errors from closing the bar are swallowed.
                await loadingBar?.CloseAsync();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Freezing the lens points all child solvers at PipTransform; unfreezing points them back
        /// at RenderTransform.
        /// </summary>
        private void UpdatePipLocation(AbsorberEventData eventData)
        {
            SetSolvers(PipTransform);
        }

        private void UpdateRenderlocation(AbsorberEventData eventData)
        {
            SetSolvers(RenderTransform);
        }

        private void TelemtryMenuViewer_OnDisplayMenu()
        {
            _animator.SetBool(MenuOpen, true);
            _animator.SetTrigger(OpenMenu);
        }


        private void TelemtryMenuViewer_OnHideMenu()
        {
            _animator.SetBool(MenuOpen, false);
            _animator.SetTrigger(CloseMenu);
        }

        public override void HoverStart(AbsorberEventData eventData)
        {
            DisplayMenuTaskAsync();
        }

        public override void HoverEnded(AbsorberEventData eventData)
        {
            // Forget runs the hide task without awaiting it, so the hover callback returns at
            // once.
            HideMenuTaskAsync().Forget();
        }

        private void TelemtryMenuViewer_WhileMenuDisplayed(double timeUntilTimeout)
        {
            // Progress is the remaining fraction; 2.5 left of a timeout of 5 gives 0.5.
            if (loadingBar != null)
                loadingBar.Progress = (float)timeUntilTimeout / (float)TIMEOUT_DURATION;
        }

        private void SetSolvers(Transform transform)
        {
            var solvers = GetComponentsInChildren<SolverHandler>(true);
            // Sets TransformOverride on every SolverHandler, inactive ones included, so they
            // follow the given transform when later enabled.
            foreach (var solver in solvers) solver.TransformOverride = transform;
        }
    }
}
