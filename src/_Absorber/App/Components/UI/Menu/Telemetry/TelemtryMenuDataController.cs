/*
 * Shows a hover-driven telemetry menu for one device and keeps its icons in step with the device's
 * latest protocol messages. Hover or focus starts DisplayTelMenu. It opens the menu after
 * _showDelay seconds of hovering and closes it once hovering has stopped for _hideDelay seconds. A
 * polling coroutine, started in Start, reads the owner's CurrentMessageDictionary every frame and
 * routes each message by MessageId to a handler that updates an icon group. Those setters return
 * early unless IsMenuOpen is set. Update separately keeps a tooltip-style line between the anchor
 * and the closest attach point on the content.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using _Absorber.App.Components.Generic.Telemetry;
using _Absorber.App.Components.UI.Menu.Device_Info_Menu;
using _Absorber.Core;
using _Absorber.Core.Devices.Battery;
using _Absorber.Core.Events;
using _Absorber.Core.Events.Absorber;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Devices.Converters;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.DeviceInfo;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Unity;
using Absorber.Protocol;
using Cysharp.Threading.Tasks;
using Google.Protobuf.WellKnownTypes;
using Microsoft.Extensions.Logging;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using UnityEngine;
using EventType = _Absorber.Core.Events.EventType;
using ILogger = Microsoft.Extensions.Logging.ILogger;


namespace _Absorber.App.Components.UI.Menu.Telemetry
{
    /// <summary>
    /// Awake resolves the owning UnityDevice from this object or a parent, and Setup and
    /// CheckMessageHistory dereference it, so the component needs one above it.
    /// </summary>
    [AbsLog]
    public class TelemtryMenuDataController : GenericTelemetryMenu
    {
        #region Public Fields
        /// <summary>
        /// Source of every icon and colour shown, looked up by an attribute name ("estimator",
        /// "satellite", "connection", "batterystatus", "identification") plus a status key.
        /// </summary>
        public DeviceInfoSettings MyDeviceInfoSettings;
        public IconGroupViewController IdIconGroup;
        public IconGroupViewController StateIconGroup;
        public IconGroupViewController EstimatorIconGroup;
        public IconGroupViewController SatelliteIconGroup;
        public IconGroupViewController ConnectionIconGroup;
        public IconGroupViewController BatteryStatusIconGroup;
        /// <summary>
        /// Receives the battery level as a fraction from 0 to 1 and the remaining-time text.
        /// </summary>
        public LifeBarViewController LifeBarViewController;
        #endregion

        #region Private Fields

        /// <summary>
        /// Driven by the "MenuOpen" bool together with the "OpenMenu" and "CloseMenu" triggers in
        /// ShowMenu and HideMenu.
        /// </summary>
        [SerializeField] private Animator _myAnimator;
        [SerializeField] private GameObject _fpvButton;
        /// <summary>
        /// Highest notification level currently shown. SetEstimatorStatus drops lower levels until
        /// LastMessageTimer resets this to Information.
        /// </summary>
        [SerializeField] private DeviceSeverity _currentSeverity;
        /// <summary>
        /// Seconds LastMessageTimer waits before returning the estimator to Information and
        /// "valid".
        /// </summary>
        [SerializeField] private float _delayToDefault;
        /// <summary>
        /// Seconds without hover before DisplayTelMenu closes an open menu.
        /// </summary>
        [SerializeField]
        private float _hideDelay = 3;
        /// <summary>
        /// Seconds a hover must last before the menu opens.
        /// </summary>
        [SerializeField]
        private float _showDelay = 1;

        /// <summary>
        /// Opened after ShowMenu. During the hide countdown its Progress is the remaining fraction
        /// of _hideDelay.
        /// </summary>
        public ProgressIndicatorLoadingBar IndicatorBar;
        #endregion

        #region Public Properties

        /// <summary>
        /// Assigned once in Awake.
        /// </summary>
        public UnityDevice Owner { get => _owner; private set => _owner = value; }
        public DeviceSeverity CurrentSeverity { get => _currentSeverity; private set => _currentSeverity = value; }

        #endregion


        #region Private Fields
        /// <summary>
        /// Non-null while DisplayTelMenu runs, so repeated hovers cannot start a second display
        /// coroutine.
        /// </summary>
        private Coroutine _displayCoroutine;
        private UnityDevice _owner;
        /// <summary>
        /// Set only when the owner implements IBatteryPowered; otherwise it stays null.
        /// </summary>
        private IBatteryPowered powered;
        #endregion

        #region Public Fields
        /// <summary>
        /// Notification log kept newest first; AddToLog limits its size.
        /// </summary>
        public LinkedList<string> LogHistory;

        #endregion

        #region Private Fields
        private Coroutine _messageTimer;
        /// <summary>
        /// Handle of the polling coroutine so OnDestroy can stop it.
        /// </summary>
        private Coroutine _checkHistory;
        #endregion


        #region Life Cycle


        /// <summary>
        /// Used as PivotType when picking which candidate attach point on the content is closest to
        /// the anchor.
        /// </summary>
        [SerializeField]
        [Tooltip("Determines where the line will attach to the tooltip content.")]
        private ToolTipAttachPoint attachPointType = ToolTipAttachPoint.ClosestMiddle;

        /// <summary>
        /// Added to the computed attach point every Update; the AttachPointPosition setter writes
        /// it.
        /// </summary>
        [SerializeField]
        [Tooltip("Added as an offset to the pivot position. Modifying AttachPointPosition directly changes this value.")]
        private Vector3 attachPointOffset = Vector3.zero;

        /// <summary>
        /// Forced active on every Update.
        /// </summary>
        [SerializeField]
        [Tooltip("Parent of the Text and Background")]
        private GameObject contentParent = null;

        [SerializeField]
        [Tooltip("GameObject that the line and text are attached to")]
        private GameObject anchor = null;

        /// <summary>
        /// When set, Update rewrites this line's end points each frame.
        /// </summary>
        [SerializeField]
        [Tooltip("The line connecting the anchor to the pivot. If present, " +
         "this component will be updated automatically.\n\nRecommended: SimpleLine, Spline, and ParabolaConstrainted")]
        private BaseMixedRealityLineDataProvider toolTipLine = null;
        /// <summary>
        /// Its world position is copied into pivotPosition each frame.
        /// </summary>
        [Tooltip("Pivot point that text will rotate around as well as the point where the Line will be rendered to.")]
        [SerializeField]
        private GameObject pivot = null;
        /// <summary>
        /// Deferred so the logger is only fetched on first use.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<TelemtryMenuDataController>());

        /// <summary>
        /// World-space positions cached in Update; the AnchorPosition and AttachPointPosition
        /// getters return these cached values.
        /// </summary>
        private Vector3 pivotPosition;
        private Vector3 attachPointPosition;
        private Vector3 anchorPosition;

        private Vector3 localAttachPoint;
        /// <summary>
        /// Candidate attach points in content space, filled by reference in RefreshLocalContent
        /// from localContentSize.
        /// </summary>
        private Vector3[] localAttachPointPositions;
        private Vector2 localContentSize;

        /// <summary>
        /// Set by hover or focus start and cleared by hover end, focus exit or manipulation end;
        /// DisplayTelMenu reads it to decide whether to open and whether to keep counting down.
        /// </summary>
        public bool IsHover;
        /// <summary>
        /// Every status setter returns without changes while this is false.
        /// </summary>
        public bool IsMenuOpen;
        /// <summary>
        /// Enables the per-message debug logging in CheckMessageHistory.
        /// </summary>
        public bool InDebugMode;
        /// <summary>
        /// Lets Setup write its placeholder values only once per Start.
        /// </summary>
        public bool AfterDefultSetup;

        /// <summary>
        /// SubsystemRegistration runs at the start of play. Static fields can survive between play
        /// sessions when domain reload is off, so an already-created Lazy is replaced to make the
        /// next access fetch a fresh logger.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger?>(() => ZLog.GetLogger<TelemtryMenuDataController>());
            }
        }

        private static ILogger? Logger => _loggerLazy.Value;

        /// <summary>
        /// Runs before Start, so _owner and LogHistory exist before polling begins.
        /// </summary>
        private void Awake()
        {
            _owner = GetComponentInParent<UnityDevice>();
            if (_owner is IBatteryPowered)
            {
                powered = (IBatteryPowered)_owner;
            }

            LogHistory = new LinkedList<string>();
        }

        // Start is called before the first frame update
        void Start()
        {
            // Resets both flags so the first Setup after Start applies the placeholders again.
            IsMenuOpen = false;
            AfterDefultSetup = false;
            // Started here rather than in Awake, after _owner has been resolved.
            _checkHistory = StartCoroutine(CheckMessageHistory());

            // The RealisticFpv event points every solver at PipTransform, and the Fpv event points
            // them at RenderTransform.
            GetComponentInParent<AbsorberEventHandler>().SubscribeToEvent(EventType.RealisticFpv, eventData =>
            {
                SetSolvers(PipTransform);
            });
            GetComponentInParent<AbsorberEventHandler>().SubscribeToEvent(EventType.Fpv, eventData =>
            {
                SetSolvers(RenderTransform);
            });


        }

        /// <summary>
        /// Includes inactive children, so solvers under hidden menu parts are retargeted as well.
        /// </summary>
        private void SetSolvers(Transform transform)
        {
            var solvers = GetComponentsInChildren<SolverHandler>(true);

            foreach (var solver in solvers)
            {
                solver.TransformOverride = transform;
            }
        }

        /// <summary>
        /// Stops only the polling coroutine. The UniTask timer gets its cancellation from
        /// GetCancellationTokenOnDestroy.
        /// </summary>
        private void OnDestroy()
        {
            if (_checkHistory != null)
            {
                StopCoroutine(_checkHistory);
            }
        }
        /// <summary>
        /// Hover and focus both go through StartDisplay, so either can open the menu.
        /// </summary>
        public override void HoverStart(AbsorberEventData eventData)
        {
            StartDisplay();
        }

        public void OnFocusEnter()
        {
            StartDisplay();
        }

        /// <summary>
        /// Hovering again while the coroutine runs only re-sets IsHover, which restarts the hide
        /// countdown rather than the coroutine.
        /// </summary>
        private void StartDisplay()
        {
            IsHover = true;
            IndicatorBar.Progress = _hideDelay;
            if (_displayCoroutine == null)
            {
                _displayCoroutine = StartCoroutine(DisplayTelMenu());
            }
        }

        /// <summary>
        /// Clearing IsHover does not close the menu at once; DisplayTelMenu closes it after its
        /// countdown.
        /// </summary>
        public override void HoverEnded(AbsorberEventData eventData)
        {
            IsHover = false;
        }

        public void OnFocusExit()
        {
            IsHover = false;
        }

        public void ManipulationEnded()
        {
            IsHover = false;
        }

        /// <summary>
        /// Waits _showDelay seconds frame by frame and gives up without opening if hover has ended
        /// by then. Otherwise it opens the menu and counts down to closing.
        /// </summary>
        private System.Collections.IEnumerator DisplayTelMenu()
        {
            for (float time = 0; time <= _showDelay; time += Time.deltaTime)
            {
                yield return null;
            }
            if (!IsHover)
            {
                // Cleared on the early exit too, so the next hover can start a new display.
                _displayCoroutine = null;
                yield break;
            }
            ShowMenu();
            yield return IndicatorBar.OpenAsync();
            // With _hideDelay 3, timer is reset to 3 on every hovered frame. After hover stops, it
            // loses deltaTime each frame, so Progress falls from 1 toward 0 and the menu hides
            // about 3 seconds later.
            float timer = _hideDelay;
            IndicatorBar.Progress = _hideDelay;
            while (timer > 0f)
            {
                if (IsHover)
                {
                    timer = _hideDelay;
                }
                yield return new WaitForEndOfFrame();
                timer -= Time.deltaTime;
                IndicatorBar.Progress = timer / _hideDelay;
            }
            HideMenu();
            // Cleared after hiding so a later hover starts a fresh cycle.
            _displayCoroutine = null;
        }

        /// <summary>
        /// IsMenuOpen must be true before Setup runs, because every setter that Setup calls returns
        /// early while the menu is closed.
        /// </summary>
        public void ShowMenu()
        {
            _myAnimator.SetBool("MenuOpen", true);
            _myAnimator.SetTrigger("OpenMenu");
            IsMenuOpen = true;
            IndicatorBar.Progress = _hideDelay;
            Setup();
        }

        public void HideMenu()
        {
            _myAnimator.SetBool("MenuOpen", false);
            _myAnimator.SetTrigger("CloseMenu");
            IsMenuOpen = false;
            CleanLog();
        }

        /// <summary>
        /// The getter returns the position cached in the last Update. The setter works the offset
        /// out backwards as value minus the world position of localAttachPoint, so the next Update
        /// places the attach point at value.
        /// </summary>
        public Vector3 AttachPointPosition
        {
            get => attachPointPosition;
            set => attachPointOffset = value - contentParent.transform.TransformPoint(localAttachPoint);
        }
        /// <summary>
        /// GameObject that the line and text are attached to. This will determine the attach position for the tooltip.
        /// </summary>
        public GameObject Anchor
        {
            get => anchor;
            set
            {
                anchor = value;
            }
        }

        /// <summary>
        /// The getter is the cached value from the last Update; the setter moves the anchor
        /// transform directly.
        /// </summary>
        public Vector3 AnchorPosition
        {
            get => anchorPosition;
            set => anchor.transform.position = value;
        }

        public GameObject Pivot
        {
            get => pivot;
        }

        /// <summary>
        /// Determines where the line will attach to the tooltip content.
        /// </summary>
        public ToolTipAttachPoint PivotType
        {
            get => attachPointType;
            set => attachPointType = value;
        }

        public Transform ContentParentTransform
        {
            get => contentParent.transform;
        }

        public Vector2 LocalContentSize
        {
            get => localContentSize;
        }

        // Update is called once per frame
        void Update()
        {
            // Positions are cached and the line is updated first, so the line uses the attach
            // point chosen in the previous frame; the closest point is searched again afterwards.
            pivotPosition = pivot.transform.position;
            anchorPosition = anchor.transform.position;
            attachPointPosition = contentParent.transform.TransformPoint(localAttachPoint) + attachPointOffset;
            if (toolTipLine != null)
            {
                // A ParabolaConstrainedLineDataProvider keeps its own first point; only its last
                // point is set here.
                if (!(toolTipLine is ParabolaConstrainedLineDataProvider))
                {
                    toolTipLine.FirstPoint = AnchorPosition;
                }
                toolTipLine.LastPoint = AttachPointPosition;
            }
            contentParent.SetActive(true);
            // The array is null until RefreshLocalContent first fills it, so the search is skipped
            // on the first frame.
            if (localAttachPointPositions != null)
            {
                localAttachPoint = ToolTipUtility.FindClosestAttachPointToAnchor(anchor.transform,
                    contentParent.transform, localAttachPointPositions, PivotType);
            }
            // Rebuilds the candidate points and searches again; that result is the
            // localAttachPoint kept for the next frame.
            RefreshLocalContent();
        }

        /// <summary>
        /// Fills localAttachPointPositions through ref from localContentSize, then picks the
        /// candidate closest to the anchor for the current PivotType.
        /// </summary>
        protected virtual void RefreshLocalContent()
        {
            ToolTipUtility.GetAttachPointPositions(ref localAttachPointPositions, localContentSize);
            localAttachPoint = ToolTipUtility.FindClosestAttachPointToAnchor(anchor.transform,
                contentParent.transform, localAttachPointPositions, PivotType);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// The first call after Start writes placeholder values to every icon group; later calls
        /// skip that step. Every call restarts the severity timer and reapplies any cached GPS and
        /// communication messages, so an opened menu shows them at once instead of waiting for the
        /// next poll.
        /// </summary>
        public void Setup()
        {
            if (!AfterDefultSetup)
            {
                this.SetId("none");
                this.SetCurrentState("none");
                this.SetEstimatorStatusImage("valid");
                var placeholderGpsStatus = new global::Absorber.Protocol.GpsStatus()
                {
                    FixType = FixType.NoFix,
                    VisibleSatellites = 0
                };

                // A NoFix status with 0 satellites goes through the normal satellite path, so the
                // placeholder uses the same image lookup as real data.
                SetSatelliteStatus(placeholderGpsStatus);
                this.SetConnectionStatusImageAndText("3", "0");
                this.SetBatteryStatusImageAndText("9", "0", "0");
                CleanLog();
                AfterDefultSetup = true;
            }
            StartTimer();
            SetupLog();
            //enter messages existing setup
            if (_owner.DeviceData.CurrentMessageDictionary.ContainsKey(MessageId.OsprotoGpsStatus) && _owner.DeviceData.CurrentMessageDictionary[MessageId.OsprotoGpsStatus] != null)
            {
                // Entries can exist with a null value, so both the key and the value are checked
                // before use.
                SetSatelliteStatus(_owner.DeviceData.CurrentMessageDictionary[MessageId.OsprotoGpsStatus] as global::Absorber.Protocol.GpsStatus);
            }

            if (_owner.DeviceData.CurrentMessageDictionary.ContainsKey(MessageId.OsprotoCommunicationStatus) && _owner.DeviceData.CurrentMessageDictionary[MessageId.OsprotoCommunicationStatus] != null)
            {
                var communicationStatus = _owner.DeviceData.CurrentMessageDictionary[MessageId.OsprotoCommunicationStatus] as global::Absorber.Protocol.CommunicationStatus;
                // LinkQuality is turned into text here and parsed back as a percentage in
                // SetConnectionStatus.
                SetConnectionStatus(communicationStatus.LinkQuality.ToString());
            }
        }

        #region Log Methods

        public void SetupLog()
        {

        }


        public void CleanLog()
        {

        }
        #endregion

        #region Messages Handlers

        /// <summary>
        /// Critical and Error both show "error", Warning shows "warning" and Inforamtion shows
        /// "valid". An equal level passes the check, so a repeated notification of the same level
        /// sets the level again and restarts the timer.
        /// </summary>
        public void SetEstimatorStatus(global::Absorber.Protocol.Notification notification)
        {
            // Notifications less severe than the current level are ignored, so a warning cannot
            // override an error until LastMessageTimer resets the level and the icon.
            // _currentSeverity itself is not lowered here.
            if (notification.Severity.ToDeviceSeverity() < _currentSeverity)
            {
                return;
            }

            switch (notification.Severity)
            {
                case global::Absorber.Protocol.Severity.Critical:
                    SetEstimatorStatusImage("error");
                    break;
                case global::Absorber.Protocol.Severity.Error:
                    SetEstimatorStatusImage("error");
                    break;
                case global::Absorber.Protocol.Severity.Warning:
                    SetEstimatorStatusImage("warning");
                    break;
                case global::Absorber.Protocol.Severity.Inforamtion:
                    SetEstimatorStatusImage("valid");
                    break;
            }

            // Recorded after the image is chosen. Any other severity value changes no image but
            // still sets the level and restarts the timer.
            _currentSeverity = notification.Severity.ToDeviceSeverity();
            StartTimer();

        }
        /// <summary>
        /// Returns without changes while the menu is closed, including when LastMessageTimer resets
        /// the level.
        /// </summary>
        public void SetEstimatorStatusImage(string statusIndex)
        {
            if (!IsMenuOpen)
            {
                return;
            }


            var status = MyDeviceInfoSettings.GetStatusImages("estimator", statusIndex);
            EstimatorIconGroup.MainIcon = status.StatusImages;
            EstimatorIconGroup.MainIconColor = status.StatusColor;
        }

        /// <summary>
        /// Each call launches its own delay, so several can be pending; every one that completes
        /// resets the level.
        /// </summary>
        public void StartTimer()
        {
            if (_messageTimer != null)
            {
                StopTimer();
            }
            LastMessageTimer(this.GetCancellationTokenOnDestroy()).Forget();
        }

        public void StopTimer()
        {
            StopCoroutine(_messageTimer);
        }

        /// <summary>
        /// With _delayToDefault 5, the level returns to Information 5 seconds after the call, and
        /// the icon shows "valid" if the menu is open. Destroying the component cancels the wait
        /// through the token.
        /// </summary>
        private async UniTaskVoid LastMessageTimer(CancellationToken cancelToken)
        {
            await UniTask.Delay(TimeSpan.FromSeconds(_delayToDefault), cancellationToken: cancelToken);
            _currentSeverity = DeviceSeverity.Information;
            SetEstimatorStatusImage("valid");
        }


        /// <summary>
        /// Starts from the "error" image. FixType's enum name, for example "NoFix", is turned into
        /// an image key by GetStatusDict, and the label shows VisibleSatellites.
        /// </summary>
        public void SetSatelliteStatus(global::Absorber.Protocol.GpsStatus currentGPSFixType)
        {
            if (!IsMenuOpen)
            {
                return;
            }

            string attributeStatus = currentGPSFixType.FixType.ToString();
            string numberOfSatellites = currentGPSFixType.VisibleSatellites.ToString(); ;


            var image = MyDeviceInfoSettings.GetStatusImages("satellite", "error");

            if (numberOfSatellites == "")
            {
                SatelliteIconGroup.MainLabelText = "0";
            }
            else
            {
                SatelliteIconGroup.MainLabelText = numberOfSatellites;
            }
            if (attributeStatus != "")
            {
                image = MyDeviceInfoSettings.GetStatusImages("satellite", MyDeviceInfoSettings.GetStatusDict("satellite", attributeStatus));
            }

            SatelliteIconGroup.MainIcon = image.StatusImages;
            SatelliteIconGroup.MainIconColor = image.StatusColor;

        }
        /// <summary>
        /// An empty string shows "0%" with image index "0". Any other text is parsed with
        /// float.Parse and scaled onto the connection images.
        /// </summary>
        public void SetConnectionStatus(string connectionStatus)
        {
            if (!IsMenuOpen)
            {
                return;
            }

            string textIndex;
            if (connectionStatus == "")
            {
                connectionStatus = "0";
                textIndex = "0";
            }
            else
            {
                // Maps a 0–100 percentage onto the configured "connection" image list. With 4
                // images and 60, ceil(4 * 60 / 100) - 1 = ceil(2.4) - 1 = 2. 100 gives 3, the last
                // image, and 1 gives 0. A value of exactly 0 also gives 0.
                textIndex = Mathf.Max(0, Mathf.CeilToInt(MyDeviceInfoSettings.GetAttributeStatusModel("connection").StatusImages.Count * float.Parse(connectionStatus) / 100f) - 1).ToString();
            }

            SetConnectionStatusImageAndText(textIndex, connectionStatus);
        }

        /// <summary>
        /// The label gets a percent sign, so "60" is shown as "60%".
        /// </summary>
        private void SetConnectionStatusImageAndText(string imageIndex, string text)
        {
            var image = MyDeviceInfoSettings.GetStatusImages("connection", imageIndex);
            ConnectionIconGroup.MainIcon = image.StatusImages;
            ConnectionIconGroup.MainIconColor = image.StatusColor;
            ConnectionIconGroup.MainLabelText = text + "%";
        }


        /// <summary>
        /// "0" uses image index "0". Otherwise, with 10 battery images and "45", ceil(10 * 45 /
        /// 100) - 1 = ceil(4.5) - 1 = 4, and "100" gives 9.
        /// </summary>
        public void SetBatteryStatus(string remaining, string timeRemaining = "0")
        {
            if (!IsMenuOpen)
            {
                return;
            }

            string textIndex;
            if (remaining == "0")
            {
                remaining = "0";
                textIndex = "0";
            }
            else
            {
                textIndex = (Mathf.CeilToInt(MyDeviceInfoSettings.GetAttributeStatusModel("batterystatus").StatusImages.Count * float.Parse(remaining) / 100f) - 1).ToString();
            }

            SetBatteryStatusImageAndText(textIndex, remaining, timeRemaining);
        }

        /// <summary>
        /// The text is also parsed for the life bar, so "45" sets SliderValue to 0.45. A null time
        /// gives an empty label.
        /// </summary>
        private void SetBatteryStatusImageAndText(string imageIndex, string text, string time = "0")
        {
            var image = MyDeviceInfoSettings.GetStatusImages("batterystatus", imageIndex);
            BatteryStatusIconGroup.MainIcon = image.StatusImages;
            BatteryStatusIconGroup.MainIconColor = image.StatusColor;
            BatteryStatusIconGroup.MainLabelText = text + "%";
            LifeBarViewController.SliderValue = float.Parse(text) / 100;
            LifeBarViewController.MainLabelText = time ?? "";
        }

        /// <summary>
        /// The label is cut to its first five characters, so "Landing" is shown as "Landi".
        /// </summary>
        public void SetCurrentState(string mode)
        {
            if (!IsMenuOpen)
            {
                return;
            }

            if (mode.Length > 5)
            {
                StateIconGroup.MainLabelText = mode.Substring(0, 5); ;
            }
            else
            {
                StateIconGroup.MainLabelText = mode; ;
            }
        }
        /// <summary>
        /// The label always shows the owner's DeviceId. The argument only picks the identification
        /// image: "none" from Setup, or the SensorType enum name from MessageIdentificationHandler.
        /// </summary>
        public void SetId(string deviceType)
        {
            if (!IsMenuOpen)
            {
                return;
            }

            IdIconGroup.MainLabelText = _owner.DeviceId;
            var image = MyDeviceInfoSettings.GetStatusImages("identification", deviceType);
            IdIconGroup.MainIcon = image.StatusImages;
        }
        /// <summary>
        /// Each handler casts the polled IMessage with as and passes it to the matching setter.
        /// </summary>
        private void MessageGPSStatusHandler(Google.Protobuf.IMessage msg)
        {
            global::Absorber.Protocol.GpsStatus gpsStatus = msg as global::Absorber.Protocol.GpsStatus;


            SetSatelliteStatus(gpsStatus);
        }


        /// <summary>
        /// A notification updates the estimator icon and is then added to the log.
        /// </summary>
        private void MessageNotificationHandler(Google.Protobuf.IMessage msg)
        {
            global::Absorber.Protocol.Notification notification = msg as global::Absorber.Protocol.Notification;

            SetEstimatorStatus(notification);
            AddToLog(notification);
        }

        /// <summary>
        /// Builds "[HH:mm:ss]: description" from the notification's timestamp. It skips the entry
        /// when it equals the newest one, which matters because polling passes the same cached
        /// notification again every frame.
        /// </summary>
        private void AddToLog(global::Absorber.Protocol.Notification inputNotification)
        {

            try
            {
                string logEntry = "[" + inputNotification.Timestamp.ToDateTime().ToString("HH:mm:ss") + "]: " + inputNotification.Description;
                if (LogHistory.Count > 0 && (LogHistory.First.Value == logEntry))
                {
                    return;
                }
                // Once the count is above 1024, the oldest entry is removed before the new one is
                // added, so the list stays at 1025 entries.
                if (LogHistory.Count > 1024)
                {
                    LogHistory.RemoveLast();
                    LogHistory.AddFirst(logEntry);
                }
                else
                {
                    LogHistory.AddFirst(logEntry);
                }

                SetupLog();
            }
            catch (Exception)
            {

            }
        }

        private void MessageSensorStateHandler(Google.Protobuf.IMessage msg)
        {
            global::Absorber.Protocol.SensorState sensorState = msg as global::Absorber.Protocol.SensorState;


            SetCurrentState(sensorState.Mode);
        }

        private void MessageBatteryStatusHandler(Google.Protobuf.IMessage msg)
        {
            global::Absorber.Protocol.BatteryStatus batteryStatus = msg as global::Absorber.Protocol.BatteryStatus;

            // RemainingTime is a protobuf Timestamp holding a duration since the Unix epoch;
            // subtracting the epoch gives that duration, and a missing value gives zero. It is
            // shown as "hh:mm".
            TimeSpan remainingTime = (batteryStatus.RemainingTime?.ToDateTime() - DateTime.UnixEpoch) ?? new TimeSpan(0, 0, 0);
            SetBatteryStatus(batteryStatus.RemainingPercentage.ToString(), remainingTime.ToString("hh\\:mm"));
        }

        private void MessageCommunicationStatusHandler(Google.Protobuf.IMessage msg)
        {
            global::Absorber.Protocol.CommunicationStatus communicationStatus = msg as global::Absorber.Protocol.CommunicationStatus;

            SetConnectionStatus(communicationStatus.LinkQuality.ToString());
        }

        public void MessageIdentificationHandler(Google.Protobuf.IMessage msg)
        {
            global::Absorber.Protocol.Identification identification = msg as global::Absorber.Protocol.Identification;
            SetId(identification.SensorType.ToString());
        }
        #endregion

        #region Coroutines
        /// <summary>
        /// Runs until the component is destroyed. Every frame it walks all cached messages and
        /// passes each non-null one to its handler again, whether or not it changed. The setters
        /// skip work while the menu is closed, so values appear on the first frame after opening.
        /// </summary>
        public System.Collections.IEnumerator CheckMessageHistory()
        {
            while (true)
            {
                yield return null;
                foreach (var item in _owner.DeviceData.CurrentMessageDictionary)
                {

                    {
                        // Entries with no message are skipped.
                        if (item.Value == null)
                        {
                            continue;
                        }

                        // Message ids without a case are ignored.
                        switch (item.Key)
                        {
                            case MessageId.OsprotoIdentification:
                                if (InDebugMode)
                                {
                                    // Debug output is written only in debug mode, with the device
                                    // id so logs from several devices can be told apart.
                                    Logger.Debug(this, $"identification : value: {item.Value} First.Value: {item.Value} deviceId : {_owner.DeviceId}");
                                }

                                MessageIdentificationHandler(item.Value);
                                break;

                            case MessageId.OsprotoCommunicationStatus:
                                if (InDebugMode)
                                {
                                    Logger.Debug(this, $"communicationstatus : value: {item.Value} First.Value: {item.Value} deviceId : {_owner.DeviceId}");
                                }

                                MessageCommunicationStatusHandler(item.Value);
                                break;

                            case MessageId.OsprotoGpsStatus:
                                if (InDebugMode)
                                {
                                    Logger.Debug(this, $"gpsstatus : value: {item.Value} First.Value: {item.Value} deviceId : {_owner.DeviceId}");
                                }

                                MessageGPSStatusHandler(item.Value);
                                break;
                            case MessageId.OsprotoNotification:
                                if (InDebugMode)
                                {
                                    Logger.Debug(this, $"notification : value: {item.Value} First.Value: {item.Value} deviceId : {_owner.DeviceId}");
                                }
                                MessageNotificationHandler(item.Value);
                                break;
                            case MessageId.OsprotoSensorState:
                                if (InDebugMode)
                                {
                                    Logger.Debug(this, $"sensorstate : value: {item.Value} First.Value: {item.Value} deviceId : {_owner.DeviceId}");
                                }

                                MessageSensorStateHandler(item.Value);
                                break;
                            case MessageId.OsprotoBatteryStatus:
                                if (InDebugMode)
                                {
                                    Logger.Debug(this, $"batterystatus : value: {item.Value} First.Value: {item.Value} deviceId : {_owner.DeviceId}");
                                }
                                MessageBatteryStatusHandler(item.Value);
                                break;

                        }
                    }
                }


            }
        }
        #endregion


        #endregion
    }
}
