/*
 * Gives a component two identities: a free-form GroupID string and a Guid. Unity serializes the
 * Guid as a byte array, and the Guid is rebuilt after deserialization. A static helper searches
 * loaded objects of a given type for a matching Guid.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace CalriNia.Assembly.Core
{
    public class IdentifiableBehaviour : MonoBehaviour, ISerializationCallbackReceiver
    {
        private Guid _uniqueID;

        [field: FormerlySerializedAs("Identifier"), SerializeField]
        public string GroupID { get; set; }

        [field: FormerlySerializedAs("IdentifierWasGenerated"), SerializeField]
        public bool GroupIDWasGenerated { get; set; }

        /// <summary>
        /// Never throws when the ID is missing. It logs a warning on the object and returns
        /// Guid.Empty.
        /// </summary>
        public Guid UniqueID
        {
            get
            {
                if (HasUniqueID)
                {
                    return _uniqueID;
                }

                Debug.LogWarning($"No Unique ID available!", gameObject);
                return Guid.Empty;
            }
        }

        /// <summary>
        /// This array is the only persisted form of the Guid. _uniqueID is filled from it just in
        /// OnAfterDeserialize.
        /// </summary>
        [SerializeField, HideInInspector]
        private byte[] _serializedGuid;

        /// <summary>
        /// The value is always computed from GroupID. Subclasses can call the setter, but it has no
        /// effect here.
        /// </summary>
        public virtual bool HasGroupIdentifier
        {
            get => !string.IsNullOrEmpty(GroupID);
            protected set
            {
            }
        }

        public bool HasUniqueID => _uniqueID != Guid.Empty;

        #region ISerializationCallbackReceiver implementation

        public void OnBeforeSerialize()
        {
        }

        public void OnAfterDeserialize()
        {
            // A Guid needs exactly 16 bytes, so a null array or one of any other length gives
            // Guid.Empty.
            _uniqueID = _serializedGuid is {Length: 16} ? new Guid(_serializedGuid) : Guid.Empty;
        }

        #endregion

        #region Obsolete

        [Obsolete("Use \"GroupIDWasGenerated\" Instead")]
        public bool IdentifierWasGenerated => GroupIDWasGenerated;

        [Obsolete("Use \"GroupIdentifier\" Instead")]
        public string Identifier => GroupID;

        /// <summary>
        /// Scans the objects FindObjectsOfType returns and stops at the first match. Each item
        /// without an ID logs a warning through UniqueID. Searching for Guid.Empty matches the
        /// first such item.
        /// </summary>
        public static bool TryGetIdentifiableByGuid<T>(Guid guid, out T result) where T : IdentifiableBehaviour
        {
            T[] items = FindObjectsOfType<T>();

            result = default;

            foreach (T identifiableBehaviour in items)
            {
                if (identifiableBehaviour.UniqueID == guid)
                {
                    result = identifiableBehaviour;
                    return true;
                }
            }

            return false;
        }

        #endregion
    }
}
