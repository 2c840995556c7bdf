using System.Collections;
using CalriNia.VeldeLin.Definitions.MRTK.BoundingBox;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    /// <summary>
    /// Base Class For Widgets consisting of Moveable objects
    /// </summary>
    internal abstract class MoveablesWidget : ARESManipulationWidget
    {
        /// <summary>
        /// The type of handle being interacted with.
        /// </summary>
        protected enum HandleType
        {
            /// <summary>
            /// No (or invalid) handle has been passed.
            /// </summary>
            None,
            /// <summary>
            /// Implies that the X handle has been passed/modified.
            /// </summary>
            X,
            /// <summary>
            /// Implies that the Y handle has been passed/modified.
            /// </summary>
            Y,
            /// <summary>
            /// Implies that the Z handle has been passed/modified.
            /// </summary>
            Z,
            /// <summary>
            /// Implies that the center indicator/handle has been passed/modified.
            /// </summary>
            Center
        }

        /// <summary>
        /// Interactable for manipulations in the X Axis
        /// </summary>
        [Tooltip("Interactable for manipulations in the X Axis")]
        [SerializeField]
        [Header("References")]
        protected Moveable _x;
        /// <summary>
        /// Interactable for manipulations in the Y Axis
        /// </summary>
        [Tooltip("Interactable for manipulations in the X Axis")]
        [SerializeField]
        protected Moveable _y;
        /// <summary>
        /// Interactable for manipulations in the Z Axis
        /// </summary>
        [Tooltip("Interactable for manipulations in the X Axis")]
        [SerializeField]
        protected Moveable _z;
        /// <summary>
        /// Indicator object for the center of the widget
        /// </summary>
        [Tooltip("Indicator object for the center of the widget")]
        [SerializeField]
        protected Moveable _center;
        /// <summary>
        /// Bit flags of the axes whose handles stay disabled. It is read by EnableAll and holds no
        /// flags until HandleLockAxis first runs.
        /// </summary>
        private LockAxes _lockedAxes;
        #region Manipulations
        /// <summary>
        /// Get Arguments for a specific <see cref="HandleType"/>.
        /// </summary>
        /// <param name="handle"> The <see cref="HandleType"/> for which to return manipulation arguments.</param>
        /// <returns>Returns a argumnent wrapper containing relevant information.</returns>
        protected abstract ManipulationEventArgs GetArgs(HandleType handle);
        #endregion
        #region Properties
        /// <summary>
        /// Touchable that controls manipulations in the X axis.
        /// </summary>
        protected Moveable X => _x;
        /// <summary>
        /// Touchable that controls manipulations in the Y axis.
        /// </summary>
        protected Moveable Y => _y;
        /// <summary>
        /// Touchable that controls manipulations in the Z axis.
        /// </summary>
        protected Moveable Z => _z;
        /// <summary>
        /// Touchable that controls manipulations in the center of origin.
        /// </summary>
        protected Moveable Center => _center;
        #endregion
        /// <summary>
        /// Turns moveables on or off accordingly.
        /// </summary>
        public virtual void HandleLockAxis(LockAxes axes)
        {
            // Stored before EnableAll, because EnableAll reads these flags to decide which axis
            // handles come back on.
            _lockedAxes = axes;
            EnableAll();
        }

        public override void AddWidget(ARESManipulationWidgetArgs args)
        {
            // The lock flags come from the manipulation model carried in the args, so each widget
            // added applies its model's locks straight away.
            Initialize(args);
            HandleLockAxis(args.ManipulationModel.LockAxes);
        }

        #region Manipulate Logic
        /// <summary>
        /// Starting one handle disables the other three, so only one handle drives a manipulation
        /// at a time. The started handle keeps its state. Each check also skips handles that are
        /// unassigned or destroyed, since Unity objects compare false then.
        /// </summary>
        public void StartX()
        {
            if (Y)
            {
                Y.enabled = false;
            }

            if (Z)
            {
                Z.enabled = false;
            }

            if (Center)
            {
                Center.enabled = false;
            }
            // The started event goes out before the per-frame loop. StartCoroutine runs the loop
            // up to its first yield at once, so the first update arrives in this same frame, right
            // after the start.
            OnStartManipulation(HandleType.X);
            StartCoroutine(DuringManipulation(HandleType.X));
        }
        public void StartY()
        {
            if (X)
            {
                X.enabled = false;
            }

            if (Z)
            {
                Z.enabled = false;
            }

            if (Center)
            {
                Center.enabled = false;
            }
            OnStartManipulation(HandleType.Y);
            StartCoroutine(DuringManipulation(HandleType.Y));
        }
        public void StartZ()
        {
            if (X)
            {
                X.enabled = false;
            }

            if (Y)
            {
                Y.enabled = false;
            }

            if (Center)
            {
                Center.enabled = false;
            }
            OnStartManipulation(HandleType.Z);
            StartCoroutine(DuringManipulation(HandleType.Z));
        }
        public void StartCenter()
        {
            if (X)
            {
                X.enabled = false;
            }

            if (Y)
            {
                Y.enabled = false;
            }

            if (Z)
            {
                Z.enabled = false;
            }

            OnStartManipulation(HandleType.Center);
            StartCoroutine(DuringManipulation(HandleType.Center));
        }

        /// <summary>
        /// The per-frame loop is stopped before the ended event, so no update follows the end
        /// notification. EnableAll then re-applies the locks rather than switching every handle on.
        /// </summary>
        public void End()
        {
            StopAllCoroutines();
            OnManipulationEnded();
            EnableAll();
        }
        #endregion

        /// <summary>
        /// Axis handles are enabled only when their axis is not in _lockedAxes. The centre handle
        /// is always enabled, whatever the locks.
        /// </summary>
        private void EnableAll()
        {
            if (X)
            {
                X.enabled = !_lockedAxes.HasFlag(LockAxes.LockX);
            }
            if (Y)
            {
                Y.enabled = !_lockedAxes.HasFlag(LockAxes.LockY);
            }
            if (Z)
            {
                Z.enabled = !_lockedAxes.HasFlag(LockAxes.LockZ);
            }

            if (Center)
            {
                Center.enabled = true;
            }
        }

        /// <summary>
        /// Sends an update every frame and never finishes by itself. StopAllCoroutines in End stops
        /// it.
        /// </summary>
        private IEnumerator DuringManipulation(HandleType handle)
        {
            while (true)
            {
                OnDuringManipulation(handle);
                yield return null;
            }
        }

        /// <summary>
        /// Start manipulations for a given handle.
        /// </summary>
        /// <param name="handle"> The <see cref="HandleType"/> to be manipulated.</param>
        protected void OnStartManipulation(HandleType handle)
        {
            // The args are rebuilt from the subclass on every call, so each event carries the
            // values of that moment.
            var args = GetArgs(handle);
            OnManipulationStarted(args);
        }

        /// <summary>
        /// Notify about ongoing manipulations for a given type of handle.
        /// </summary>
        /// <param name="handle"> The <see cref="HandleType"/> to be manipulated.</param>
        protected void OnDuringManipulation(HandleType handle)
        {
            var args = GetArgs(handle);
            OnManipulating(args);
        }
    }
}
