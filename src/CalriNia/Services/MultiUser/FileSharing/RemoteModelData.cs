/*
 * Describes one model file shared in a multi-user session: who owns it and who holds it now, its
 * import id, its network ids, where it came from and how far its transfer has got. Identity is the
 * pair of import id and owner. The equality operators, Equals, GetHashCode and UniqueIdentifier
 * all compare only those two fields, so two records with different paths or progress still count
 * as equal. ToBytes and FromBytes exchange a subset of the fields in one fixed order. The demo
 * flag is recomputed from the source path whenever the path is set through a constructor, the
 * property or SetFile.
 */
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using CalriNia.VeldeLin.Utilities.FileIOUtils;
using CalriNia.Services.MultiUser.FileSharing;
using CalriNia.Services.MultiUser.SubServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.Serialization;
using UnityEngine;

namespace CalriNia.Services.MultiUser.FileSharing
{
    [Serializable]
    public class RemoteModelData : ISynchronizable, IEquatable<RemoteModelData>
    {
        [SerializeField]
        private uint[] _networkIds;

        [SerializeField]
        private string _sourceFullDisplayPath;

        [SerializeField]
        private string _sentFileName;
        /// <summary>
        /// -1 marks that no import id has been given; the parameterless constructor keeps it, and
        /// the main constructor uses it unless a value is passed.
        /// </summary>
        [SerializeField]
        private int _importId = -1;

        [SerializeField]
        private float _progress;

        [SerializeField]
        private int _owner;

        [SerializeField]
        private int _holder;

        [SerializeField]
        private MultiUserMode _mode;

        [SerializeField]
        private bool _isSelfOwner;

        [SerializeField]
        private bool _isShareable;

        [SerializeField]
        private bool _isDemoFile;

        [SerializeField]
        private SharedContentState _sharedContentState;

        /// <summary>
        /// ToBytes never writes this and FromBytes never reads it, so a record built by FromBytes
        /// keeps it null until SetFile supplies one; GetDataFromShareableFileAsync needs it set.
        /// </summary>
        public ICalriNiaFile File;

        public uint[] NetworkIds
        {
            get => _networkIds;
            set => _networkIds = value;
        }

        public int ImportId
        {
            get => _importId;
            set => _importId = value;
        }

        public string SourceFullDisplayPath
        {
            get => _sourceFullDisplayPath;
            set
            {
                _sourceFullDisplayPath = value;
                // Setting the path recomputes the demo flag and overwrites any value set earlier
                // through IsDemoFile.
                _isDemoFile = CalriNiaFileIOUtilities.IsPartOfDemoFolder(value);
            }
        }

        public string SentFileName
        {
            get => _sentFileName;
            set => _sentFileName = value;
        }

        /// <summary>
        /// Only SetProgress and the main constructor change this, and only SetProgress also updates
        /// CurrentState.
        /// </summary>
        public float Progress => _progress;

        public int Owner
        {
            get => _owner;
            set => _owner = value;
        }

        public int Holder
        {
            get => _holder;
            set => _holder = value;
        }

        public MultiUserMode Mode
        {
            get => _mode;
            set => _mode = value;
        }

        public bool IsSelfOwner
        {
            get => _isSelfOwner;
            set => _isSelfOwner = value;
        }

        public bool IsShareable
        {
            get => _isShareable;
            set => _isShareable = value;
        }

        public bool IsDemoFile
        {
            get => _isDemoFile;
            set => _isDemoFile = value;
        }

        /// <summary>
        /// The constructors don't set this, so it keeps the enum default until SetProgress changes
        /// the progress. A record built with progress 1 is not Ready until SetProgress receives a
        /// different value.
        /// </summary>
        public ContainerState CurrentState { get; private set; }

        public SharedContentState SharingState
        {
            get
            {
                // This is the only member that locks on the instance; every other field is read
                // and written without a lock.
                lock (this)
                    return _sharedContentState;
            }
            set
            {
                lock (this)
                    _sharedContentState = value;
            }
        }

        public RemoteModelData()
        {
        }

        public RemoteModelData(ICalriNiaFile file,
            string sourceFullDisplayPath,
            int owner,
            MultiUserMode mode,
            IReadOnlyList<uint> networkIds, int importId = -1, bool isSelfOwner = false,
            bool isShareable = false, float progress = 0f)
        {
            File = file;
            _sourceFullDisplayPath = sourceFullDisplayPath;
            _isDemoFile = CalriNiaFileIOUtilities.IsPartOfDemoFolder(sourceFullDisplayPath);
            _sentFileName = file.DisplayName;
            _importId = importId;
            _progress = progress;
            _owner = owner;
            // A new record starts out held by its owner; SetHolder can move it later.
            _holder = _owner;
            _mode = mode;
            _isSelfOwner = isSelfOwner;
            _isShareable = isShareable;
            // ToArray copies the list into a new array, so later changes to the caller's list
            // don't reach this record.
            _networkIds = networkIds.ToArray();
        }

        public RemoteModelData(RemoteModelData remoteModelData)
        {
            File = remoteModelData.File;
            _sourceFullDisplayPath = remoteModelData._sourceFullDisplayPath;
            _isDemoFile = remoteModelData._isDemoFile;
            _sentFileName = remoteModelData._sentFileName;
            _importId = remoteModelData._importId;
            _progress = remoteModelData._progress;
            _owner = remoteModelData._owner;
            _holder = remoteModelData._holder;
            _mode = remoteModelData._mode;
            _isSelfOwner = remoteModelData._isSelfOwner;
            _isShareable = remoteModelData._isShareable;
            _sharedContentState = remoteModelData._sharedContentState;
            // Unlike the other constructor, this shares the array with the source record, so an
            // element changed in one shows in the other.
            _networkIds = remoteModelData.NetworkIds;
        }

        public async Task<byte[]> GetDataFromShareableFileAsync()
        {
            return await File.OpenBinaryAsync();
        }

        public bool IsFileShareableInDemoMode(string demoPath)
        {
            return SourceFullDisplayPath.StartsWith(demoPath);
        }

        // Use this only for inbound data, since all outbound data is already valid at insert.
        public bool UniqueIdentifier(int ownerId, int importId)
        {
            // This is the same test as the equality operators: import id and owner must both
            // match, and holder is ignored.
            return (importId == _importId) && (_owner == ownerId);
        }

        public void SetProgress(float value)
        {
            // Values within float tolerance of the current progress are ignored, so repeated
            // reports of the same value don't touch CurrentState.
            if (Mathf.Approximately(_progress, value))
                return;

            _progress = value;

            // Exactly 0 gives Initialized, 1 or more gives Ready, and anything else gives Pending.
            // For example, 0.5 and any negative value give Pending, and 1.2 gives Ready.
            if (_progress == 0)
            {
                CurrentState = ContainerState.Initialized;
            }
            else if (_progress >= 1.0f)
            {
                CurrentState = ContainerState.Ready;
            }
            else
            {
                CurrentState = ContainerState.Pending;
            }
        }

        public void SetFile(ICalriNiaFile fileInfo)
        {
            File = fileInfo;
            // The sent name follows the new file's display name and overwrites any name received
            // through FromBytes.
            _sentFileName = fileInfo.DisplayName;
        }

        public void SetFile(ICalriNiaFile fileInfo, string sourceFullDisplayPath)
        {
            SetFile(fileInfo);
            _sourceFullDisplayPath = sourceFullDisplayPath;
            _isDemoFile = CalriNiaFileIOUtilities.IsPartOfDemoFolder(sourceFullDisplayPath);
        }

        public void SetHolder(int holder)
        {
            _holder = holder;
        }

        /// <summary>
        /// Writes eight fields in this order: import id, source path, sent file name, owner, mode,
        /// holder, network ids, demo flag. Progress, the self-owner and shareable flags, the
        /// sharing state and File are not sent, so a receiver keeps its own values for them.
        /// </summary>
        public byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            var importIdBytes = serializationProvider.ToBytes(_importId);
            var sourceFullDisplayPathBytes = serializationProvider.ToBytes(_sourceFullDisplayPath);
            var sentFileNameBytes = serializationProvider.ToBytes(_sentFileName);
            var ownerBytes = serializationProvider.ToBytes(_owner);
            var modeBytes = serializationProvider.ToBytes(_mode);
            var holderBytes = serializationProvider.ToBytes(_holder);
            var networIdsBytes = serializationProvider.ToBytes(_networkIds);
            var isDemoBytes = serializationProvider.ToBytes(_isDemoFile);
            var byteBuffer = new ByteBuffer(importIdBytes, sourceFullDisplayPathBytes, sentFileNameBytes, ownerBytes, modeBytes, holderBytes, networIdsBytes, isDemoBytes);

            return byteBuffer.Array;
        }

        /// <summary>
        /// Reads must follow the same order ToBytes writes. The demo flag comes last, so a payload
        /// without it still yields every other field before that read fails.
        /// </summary>
        public void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            _importId = serializationProvider.ReadInt(ref bytes);
            _sourceFullDisplayPath = serializationProvider.ReadString(ref bytes);
            _sentFileName = serializationProvider.ReadString(ref bytes);
            _owner = serializationProvider.ReadInt(ref bytes);
            _mode = serializationProvider.ReadEnum<MultiUserMode>(ref bytes);
            _holder = serializationProvider.ReadInt(ref bytes);
            _networkIds = serializationProvider.ReadUIntArray(ref bytes);

            // Client might be an older version so let's just fall back to manually checking the path
            try
            {
                _isDemoFile = serializationProvider.ReadBool(ref bytes);
            }
            catch (Exception ex)
            {
                Debug.LogWarning($"Unexpected Error while trying to read the Demo status from bytes:\n{ex}\nAttempting to retrieve proper state..");
                // Falls back to deriving the flag from the path just read, the same rule the path
                // setter applies.
                _isDemoFile = CalriNiaFileIOUtilities.IsPartOfDemoFolder(_sourceFullDisplayPath);
            }
        }

        #region Equals

        /// <summary>
        /// Two nulls are equal and one null is not; otherwise only import id and owner are
        /// compared.
        /// </summary>
        public static bool operator ==(RemoteModelData container1, RemoteModelData container2)
        {
            //Can't use ==, because it would call this operator repeatedly, so we will just do a reference equality check here and cast it as underlying object.
            if ((object)container1 == null || (object)container2 == null)
                return ((object)container1 == null && (object)container2 == null);

            return CompareValues(container1, container2);
        }

        private static bool CompareValues(RemoteModelData container1, RemoteModelData container2)
        {
            var equalImportIds = (container1._importId == container2._importId);
            var equalOwners = (container1._owner == container2._owner);

            return equalImportIds && equalOwners;
        }

        public static bool operator !=(RemoteModelData container1, RemoteModelData container2)
        {
            return !(container1 == container2);
        }

        public bool Equals(RemoteModelData other)
        {
            // This goes through the overloaded == operator, which handles null with object casts
            // and so does not recurse.
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return CompareValues(this, other);
        }

        public override bool Equals(object obj)
        {
            var other = obj as RemoteModelData;

            // as yields null for any other type, so every object that is not a RemoteModelData
            // compares unequal.
            return !ReferenceEquals(other, null) && Equals(other);
        }

        public override int GetHashCode()
        {
            // Hashes the same two fields equality uses, so equal records hash alike. For example,
            // import id 2 and owner 5 give 794 ^ 5 = 799. An overflowing multiplication just wraps
            // in the default unchecked context.
            return _importId * 397
                   ^ _owner;
        }

        #endregion Equals
    }
}
