/*
 * Holds the state of one cross-section tool (type, clipping side, active flag, transform,
 * alignment types and network ids) and keeps it in step with other session members through
 * MultiUserService remote method calls. Initialize must run before anything else, since nearly
 * every member uses the service and mediator it stores. Local changes go out through
 * UpdateStateMultiuser, UpdateRemoteAlignmentState, SyncTransform and the LockUi and
 * ChangedViaWidgetInteraction setters. The matching RPC_ methods apply incoming values, refresh
 * _lastWidgetNetworkData and raise the change events. A joining client asks the host for the whole
 * state after a short delay. CrossSectionToolNetworkData is a value snapshot of the same state.
 */
using System;
using CalriNia.ARES.Systems.ObjectInteraction.Visualization;
using CalriNia.Services.MultiUser;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.Localization;
using CalriNia.VeldeLin.Utilities.TypeUtils;

namespace CalriNia.ARES.Systems.ObjectInteraction.CrossSection
{
    /// <summary>
    /// Container for all data related to the crosssection tools
    ///
    /// Handles the synchronisation of the relevant information between the host and client
    /// Important details:
    /// - A change of the transform during manipulations does not need to be send via the crosssection information! In that case it can simply be send via the multiuserservice directly
    /// - A clipping side change or an enabling and disabling of the tools needs to be send via the crosssection information, in the case the crosssection messages are used
    /// </summary>
    public class CrossSectionToolNetworkContainer : MonoBehaviour
    {
        [SerializeField] private CrossSectionType _crossSectionType;
        public LocalizedString ClippingSidePositiveString;
        public LocalizedString ClippingSideNegativeString;
        [SerializeField] private bool _showNetworkLogs;
        public event Action<CrossSectionToolNetworkContainer> ContainerChanged;
        public event Action<CrossSectionType, bool> ContainerManipulatedByOtherUser;
        public event Action<CrossSectionToolNetworkContainer> WidgetNetworkContainerChanged;
        private bool _isActive;
        private bool _draggedByOtherUser;
        private bool _changedViaWidgetInteraction;
        private bool _lockUi;
        private MultiUserService _multiUserService;
        private CrossSectionToolNetworkData _lastWidgetNetworkData;
        private CrossSectionWidgetMediator _crossSectionWidgetMediator;

        /// <summary>
        /// These are filled from incoming RPCs and copied into CrossSectionToolNetworkData.
        /// [NonSerialized] keeps Unity from saving them with the scene or prefab.
        /// </summary>
        [NonSerialized] public int CreatorNetworkID;
        [NonSerialized] public int CurrentOwnerNetworkID;
        [NonSerialized] public bool IsNewWidget;
        [NonSerialized] public bool IsClipingChanged;
        [NonSerialized] public int BoxAlignmentType;
        [NonSerialized] public int PlaneAlignmentType;

        public CrossSectionType CrossSectionType
        {
            get { return _crossSectionType; }
        }

        public Vector3 CurrentPosition
        {
            get { return transform.localPosition; }
            set { transform.localPosition = value; }
        }

        public Quaternion CurrentRotation
        {
            get { return transform.localRotation; }
            set { transform.localRotation = value; }
        }

        /// <summary>
        /// This property works in world space. The getter returns lossyScale, and the setter
        /// divides each axis by the parent's lossyScale, or by one when there is no parent, to get
        /// the local scale. For example, a parent at (2,2,2) given (1,1,1) gets a local scale of
        /// (0.5,0.5,0.5).
        /// </summary>
        public Vector3 CurrentScale
        {
            get { return transform.lossyScale; }
            set
            {
                Transform parent = transform.parent;
                var parScale = parent ? parent.lossyScale : Vector3.one;

                var scaleDenominator = new Vector3(1f/parScale.x, 1f/parScale.y, 1f/parScale.z);
                scaleDenominator.FixNaNToZero();
                var localScale = Vector3.Scale(value, scaleDenominator);

                transform.localScale = localScale;
            }
        }

        /// <summary>
        /// The local field is always stored. Outside a session nothing else happens. In a session,
        /// other members get RPC_SetDraggedByOtherUser with the same value, and smooth transform
        /// syncing starts when the value is true and ends when it is false.
        /// </summary>
        public bool ChangedViaWidgetInteraction
        {
            get { return _changedViaWidgetInteraction; }
            set
            {
                _changedViaWidgetInteraction = value;

                if (_multiUserService.Role == MultiUserRole.NotInSession)
                    return;

                if (_showNetworkLogs)
                    Debug.LogWarning($"set _draggedByOtherUser for other users to {value}", this);

                _multiUserService.RemoteMethod(this, nameof(RPC_SetDraggedByOtherUser), value);

                // Special walk around for changes happening via widgets which are not common manipulation events
                if (value)
                    _multiUserService.StartMovingSmooth(transform);
                else
                    _multiUserService.EndMovingSmooth(transform);
            }
        }

        public bool DraggedByOtherUser
        {
            get { return _draggedByOtherUser; }
        }

        public ClippingSide ClippingSide { get => _clippingSide; set => _clippingSide = value; }

        public bool IsActive { get => _isActive; set => _isActive = value; }
        /// <summary>
        /// The lock is sent to others and the change events fire only inside a session. Otherwise
        /// only the field changes and no listener is told.
        /// </summary>
        public bool LockUi
        {
            get { return _lockUi; }
            set
            {
                _lockUi = value;
                if (IsInMultiuserSession())
                {
                    _multiUserService.RemoteMethod(this, nameof(SetLockUi), value);
                    OnContainerChanged();
                }
            }
        }

        private ClippingSide _clippingSide = ClippingSide.Inside;

        /// <summary>
        /// Runs on disconnect and puts the tool back to its defaults. CurrentScale = Vector3.one
        /// sets the world scale to one, not the local scale. LockUi, the network ids, the alignment
        /// types and the IsNewWidget and IsClipingChanged flags are kept.
        /// </summary>
        private void ResetContainer()
        {
            // reset resettable container values (except for data that needs to stay in sync all the time or in multiuser sessions)
            _changedViaWidgetInteraction = false;
            CurrentPosition = Vector3.zero;
            CurrentRotation = Quaternion.identity;
            CurrentScale = Vector3.one;

            ClippingSide = ClippingSide.Inside;
            IsActive = false;
            _draggedByOtherUser = false;

            _lastWidgetNetworkData = new CrossSectionToolNetworkData(this);
            OnContainerChanged();
        }

        /// <summary>
        /// Must be called before any setter, RPC or session event, because they all use
        /// _multiUserService. A missing PersistentNetworkIdentity is only logged, and setup goes on
        /// anyway.
        /// </summary>
        public void Initialize(MultiUserService service, CrossSectionWidgetMediator crossSectionMediator)
        {
            if (!GetComponent<PersistentNetworkIdentity>())
            {
                Debug.LogError("This component requires a NetworkIdendity", this);
            }

            _multiUserService = service;
            _crossSectionWidgetMediator = crossSectionMediator;

            _multiUserService.SessionClosed += MultiUser_SessionClosed;
            _multiUserService.SessionJoined += MultiUser_SessionJoined;
            _multiUserService.DisconnectedFromSession += MultiUser_DisconnectedFromSession;

            _changedViaWidgetInteraction = false;
            _draggedByOtherUser = false;

            _lastWidgetNetworkData = new CrossSectionToolNetworkData(this);
        }

        public CrossSectionToolNetworkData ToWidgetNetworkData()
        {
            return new CrossSectionToolNetworkData(this);
        }

        public CrossSectionVisualizeSetupContainer ToCrossSectionVisualizeSetupContainer(bool activeLocal= true)
        {
            return new CrossSectionVisualizeSetupContainer(CrossSectionType, ClippingSide, transform.position, transform.rotation, CurrentScale, IsActive && activeLocal);
        }

        /// <summary>
        /// Only clients react. The local widget for this tool type is deleted first. The host's
        /// state is then requested after half a second through Unity's Invoke, which looks up the
        /// method by name on this component.
        /// </summary>
        private void MultiUser_SessionJoined(SessionInfo sessionInfo)
        {
            if (_multiUserService.Role != MultiUserRole.Client)
                return;

            if (_showNetworkLogs)
                Debug.Log(
                    $"{name}: Connected to a Host and registered -> requesting current state, own id = {_multiUserService.LocalConnectionId}",
                    this);

            _crossSectionWidgetMediator.DeleteWidgetObject(_crossSectionType, false);
            Invoke(nameof(RequestStateFromHostWithDelay), .5f);
        }

        private void RequestStateFromHostWithDelay()
        {
            // The own connection id is sent so that the host's reply can be addressed.
            // RPC_SendStateToClient drops the reply on every member whose id differs.
            _multiUserService.RemoteMethod(this, nameof(RPC_RequestStateFromHost), _multiUserService.LocalConnectionId);
        }

        private void MultiUser_SessionClosed()
        {
            _draggedByOtherUser = false;
        }

        /// <summary>
        /// Unlike a closed session, a disconnect resets every resettable value and clears all
        /// active widgets.
        /// </summary>
        private void MultiUser_DisconnectedFromSession()
        {
            ResetContainer();
            _crossSectionWidgetMediator.ClearAllActiveWidgets(false);
        }

        /// <summary>
        /// Sends the full local state with the own id as issuer, and receivers skip the message if
        /// it is their own. The two flags are passed through to the receivers' IsNewWidget and
        /// IsClipingChanged.
        /// </summary>
        public void UpdateStateMultiuser(bool isNewWidget = false, bool isClipingChanged = false)
        {
            if (!_multiUserService.IsInSession)
                return;

            _multiUserService.RemoteMethod(this, nameof(RPC_UpdateStateMultiuser),
                _multiUserService.LocalConnectionId, (int) ClippingSide, CurrentPosition, CurrentRotation, CurrentScale,
                IsActive, CreatorNetworkID, isNewWidget, isClipingChanged);
        }

        /// <summary>
        /// Nothing is sent without a mediator, because the alignment values are read from it. The
        /// values are sent as their int values.
        /// </summary>
        public void UpdateRemoteAlignmentState()
        {
            if (!_multiUserService.IsInSession)
                return;
            if (_crossSectionWidgetMediator == null)
                return;

            _multiUserService.RemoteMethod(this, nameof(RPC_UpdateAlignmentStateMultiuser),
                _multiUserService.LocalConnectionId, (int)_crossSectionWidgetMediator.BoxWidgetGroupAlignmentType, (int)_crossSectionWidgetMediator.PlaneWidgetGroupAlignmentType);
        }
      
        /// <summary>
        /// Alignment values are stored as plain ints. The snapshot and events are refreshed so that
        /// listeners see the new alignment.
        /// </summary>
        private void RPC_UpdateAlignmentStateMultiuser(int originalIssuerID, int boxAlingmentType, int planeAlingmentType)
        {
            // Ignore all messages that arrive from an operation issued by oneself
            if (originalIssuerID == _multiUserService.LocalConnectionId)
                return;

            BoxAlignmentType = boxAlingmentType;
            PlaneAlignmentType = planeAlingmentType;
            _lastWidgetNetworkData = new CrossSectionToolNetworkData(this);
            OnContainerChanged();
        }

        /// <summary>
        /// The sender becomes CurrentOwnerNetworkID, so ownership follows whoever sent the last
        /// full update. All fields are overwritten before the single change notification, so
        /// listeners never see a half-applied state.
        /// </summary>
        private void RPC_UpdateStateMultiuser(int originalIssuerID, int clippingSide, Vector3 position, Quaternion rotation,
            Vector3 scale, bool active, int creatorID, bool isNewWidget, bool isClipingChanged)
        {
            // Ignore all messages that arrive from an operation issued by oneself
            if (originalIssuerID == _multiUserService.LocalConnectionId)
                return;

            if (_showNetworkLogs)
                Debug.Log($"{name}: Received current state from server", this);

            CurrentOwnerNetworkID = originalIssuerID;

            ClippingSide = (ClippingSide) clippingSide;
            CurrentPosition = position;
            CurrentRotation = rotation;
            CurrentScale = scale;
            IsActive = active;
            CreatorNetworkID = creatorID;
            IsNewWidget = isNewWidget;
            IsClipingChanged = isClipingChanged;
            
            _lastWidgetNetworkData = new CrossSectionToolNetworkData(this);
            OnContainerChanged();
        }

        /// <summary>
        /// The host broadcasts this reply, and only the member whose id matches applies it.
        /// IsNewWidget is set from active, so a tool the host has active shows up as a new widget
        /// on the joining client. CreatorNetworkID and CurrentOwnerNetworkID are not included and
        /// stay unchanged.
        /// </summary>
        private void RPC_SendStateToClient(int originalIssuerID, int clippingSide, Vector3 position,
            Quaternion rotation, Vector3 scale, bool active, int boxAlignment, int planeAlignment)
        {
            // Ignore all other clients 
            if (originalIssuerID != _multiUserService.LocalConnectionId)
                return;

            if (_showNetworkLogs)
                Debug.Log($"{name}: Received current state from server", this);

            ClippingSide = (ClippingSide)clippingSide;
            CurrentPosition = position;
            CurrentRotation = rotation;
            CurrentScale = scale;
            IsActive = active;
            IsNewWidget = active;
            BoxAlignmentType = boxAlignment;
            PlaneAlignmentType = planeAlignment;

            _lastWidgetNetworkData = new CrossSectionToolNetworkData(this);
            OnContainerChanged();
        }

        /// <summary>
        /// Receiving end of the LockUi setter. It writes the field directly rather than through the
        /// property, which would send the lock back out again.
        /// </summary>
        private void SetLockUi(bool lockUi)
        {
            _lockUi = lockUi;
            OnContainerChanged();
        }

        /// <summary>
        /// Only ContainerManipulatedByOtherUser is raised here, not the general change events.
        /// </summary>
        private void RPC_SetDraggedByOtherUser(bool draggedByOtherUser)
        {
            _draggedByOtherUser = draggedByOtherUser;
            ContainerManipulatedByOtherUser?.Invoke(CrossSectionType, draggedByOtherUser);
        }

        /// <summary>
        /// Every member gets the request, but only the host answers. Clients and members outside a
        /// session ignore it.
        /// </summary>
        private void RPC_RequestStateFromHost(int publisherId)
        {
            if (_multiUserService.Role != MultiUserRole.Host)
                return;

            if (_showNetworkLogs)
                Debug.Log($"{name}: Client with id {publisherId} requested current state", this);

            _multiUserService.RemoteMethod(
                this, 
                nameof(RPC_SendStateToClient),
                publisherId, 
                (int) ClippingSide, 
                CurrentPosition, 
                CurrentRotation, 
                CurrentScale, 
                IsActive,
                (int)_crossSectionWidgetMediator.BoxWidgetGroupAlignmentType,
                (int)_crossSectionWidgetMediator.PlaneWidgetGroupAlignmentType);
        }

        private bool IsInMultiuserSession() => _multiUserService.IsInSession;

        public bool IsMyConnectionId(int connectionIdToCheck) => connectionIdToCheck ==_multiUserService.LocalConnectionId;

        /// <summary>
        /// The hard sync runs only when IsInSession is true. The change events fire whenever the
        /// role is not NotInSession, even if IsInSession is false.
        /// </summary>
        public void SyncTransform()
        {
            if (_multiUserService.Role == MultiUserRole.NotInSession)
                return;

            if (_multiUserService.IsInSession)
                _multiUserService.SyncTransformHard(transform);

            OnContainerChanged();
        }
        
        /// <summary>
        /// ContainerChanged is raised before WidgetNetworkContainerChanged, and both receive this
        /// container.
        /// </summary>
        private void OnContainerChanged()
        {
            ContainerChanged?.Invoke(this);
            WidgetNetworkContainerChanged?.Invoke(this);
        }
    }

    /// <summary>
    /// Value snapshot of a container's state. Equality and hashing use only the type, clipping
    /// side, active flag, position, rotation and scale. Two snapshots that differ only in ids,
    /// alignment, LockUi or the new-widget and clipping flags compare equal.
    /// </summary>
    [Serializable]
    public struct CrossSectionToolNetworkData : IEquatable<CrossSectionToolNetworkData>
    {
        private CrossSectionType _crossSectionType;
        private ClippingSide _clippingSide;
        private bool _isActive;
        private Vector3 _position;
        private Quaternion _rotation;
        private Vector3 _scale;
        private int _creatorNetworkID;
        private int _currentOwnerNetworkID;
        private int _boxAlignmentType;
        private int _planeAlignmentType;
        private bool _isNewWidget;
        private bool _isClipingChanged;
        private bool _lockUi;

        public bool IsClipingChanged
        {
            get
            {
                return _isClipingChanged;
            }
        }

        public bool IsNewWidget
        {
            get
            {
                return _isNewWidget;
            }
        }

        public int BoxAlignmentType
        {
            get
            {
                return _boxAlignmentType;
            }
        }

        public int PlaneAlignmentType
        {
            get
            {
                return _planeAlignmentType;
            }
        }

        public CrossSectionType CrossSectionType
        {
            get { return _crossSectionType; }
        }

        public ClippingSide ClippingSide
        {
            get { return _clippingSide; }
        }

        public bool IsActive
        {
            get { return _isActive; }
        }

        public Vector3 Position
        {
            get { return _position; }
        }

        public Quaternion Rotation
        {
            get { return _rotation; }
        }

        public Vector3 Scale
        {
            get { return _scale; }
        }

        public int CreatorNetworkID
        {
            get { return _creatorNetworkID; }
        }

        public int CurrentOwnerNetworkID
        {
            get { return _currentOwnerNetworkID; }
        }

        public bool LockUi 
        {
            get { return _lockUi; }
        }

        public CrossSectionToolNetworkData(CrossSectionToolNetworkData origin)
        {
            _crossSectionType = origin.CrossSectionType;
            _clippingSide = origin.ClippingSide;
            _isActive = origin.IsActive;
            _position = origin.Position;
            _rotation = origin.Rotation;
            _scale = origin.Scale;
            _creatorNetworkID = origin.CreatorNetworkID;
            _currentOwnerNetworkID = origin.CurrentOwnerNetworkID;
            _isNewWidget = origin.IsNewWidget;
            _isClipingChanged = origin.IsClipingChanged;
            _lockUi = origin.LockUi;
            _boxAlignmentType = origin.BoxAlignmentType;
            _planeAlignmentType = origin.PlaneAlignmentType;
        }

        /// <summary>
        /// Position and Rotation are taken as local values, while Scale is taken as the world
        /// (lossy) scale, matching the container's properties.
        /// </summary>
        public CrossSectionToolNetworkData(CrossSectionToolNetworkContainer origin)
        {
            _crossSectionType = origin.CrossSectionType;
            _clippingSide = origin.ClippingSide;
            _isActive = origin.IsActive;
            _position = origin.CurrentPosition;
            _rotation = origin.CurrentRotation;
            _scale = origin.CurrentScale;
            _isNewWidget = origin.IsNewWidget;
            _isClipingChanged = origin.IsClipingChanged;
            _lockUi = origin.LockUi;
            _boxAlignmentType = origin.BoxAlignmentType;
            _planeAlignmentType = origin.PlaneAlignmentType;
            _creatorNetworkID = origin.CreatorNetworkID;
            _currentOwnerNetworkID = origin.CurrentOwnerNetworkID;
        }

        /// <summary>
        /// Both operators go through Equals, so they compare the same six fields.
        /// </summary>
        public static bool operator ==(CrossSectionToolNetworkData a, CrossSectionToolNetworkData b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(CrossSectionToolNetworkData a, CrossSectionToolNetworkData b)
        {
            return !(a == b);
        }

        public bool Equals(CrossSectionToolNetworkData other)
        {
            return CrossSectionType == other.CrossSectionType && ClippingSide == other.ClippingSide && IsActive == other.IsActive && Position == other.Position && Rotation == other.Rotation && Scale == other.Scale;
        }

        public override bool Equals(object obj)
        {
            if (obj is CrossSectionToolNetworkData d)
                return Equals(d);
            return false;
        }

        /// <summary>
        /// Each step multiplies by 397 and XORs in the next field that Equals compares. unchecked
        /// lets the multiplication wrap on overflow instead of throwing.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = (int) CrossSectionType;
                hashCode = (hashCode * 397) ^ (int) ClippingSide;
                hashCode = (hashCode * 397) ^ IsActive.GetHashCode();
                hashCode = (hashCode * 397) ^ Position.GetHashCode();
                hashCode = (hashCode * 397) ^ Rotation.GetHashCode();
                hashCode = (hashCode * 397) ^ Scale.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// Nothing is applied if the snapshot is for a different tool type. The scale goes through
        /// the container's world-to-local setter. No events are raised and nothing is sent to other
        /// users. Ids, alignment and LockUi are not written back.
        /// </summary>
        public void ApplyTo(CrossSectionToolNetworkContainer origin)
        {
            if(CrossSectionType != origin.CrossSectionType)
                return;

            origin.ClippingSide = ClippingSide;
            origin.IsActive = IsActive;
            origin.CurrentPosition = Position;
            origin.CurrentRotation = Rotation;
            origin.CurrentScale = Scale;
        }
    }
}
