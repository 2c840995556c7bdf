/*
 * Names the kinds of model; None comes first, so it is the default zero.
 */
namespace __GEN
{
	/// <summary>
	/// Provides the generated helper for network variable serialization initialization.
	/// </summary>
	class NetworkVariableSerializationHelper
	{
		/// <summary>
		/// Generated method for Absorber.Infrastructure networked variable types.
		/// </summary>
		[UnityEngine.RuntimeInitializeOnLoadMethodAttribute]
		internal static void InitializeSerialization ()
		{
			// A float is copied as its 4 raw bytes with no conversion or compression, so a value
			// such as 0.1f arrives with exactly the bits it was sent with.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedByMemcpy<System.Single>();
			// NetworkVariable only sends an assignment when the equality check reports a
			// difference, and here that check is float.Equals. Assigning 1.0f over 1.0f sends
			// nothing, while 1.0f followed by 1.0000001f counts as a change.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<System.Single>();
			// A bool is copied as a single raw byte.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedByMemcpy<System.Boolean>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<System.Boolean>();
			// INetworkSerializable types write themselves: the serializer calls the struct's
			// NetworkSerialize, so the wire layout is whatever that method reads and writes. Both
			// peers must run the same NetworkSerialize for one to read what the other wrote.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<global::_Absorber.Core.Services.Weather.Data.WeatherDataNetworked>();
			// ValueEquals compares the struct's bytes directly instead of calling an Equals
			// method, so any field that differs in memory marks the variable as changed.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedValueEquals<global::_Absorber.Core.Services.Weather.Data.WeatherDataNetworked>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<global::_Absorber.Core.Maps.Features.Network.NativeFeature>();
			// Here the type's own IEquatable<T>.Equals decides equality, so the fields it compares
			// decide which edits are sent. A field that Equals does not look at can change without
			// the variable being re-sent.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<global::_Absorber.Core.Maps.Features.Network.NativeFeature>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<global::_Absorber.Core.Maps.Features.Network.DynamicFeatureId>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<global::_Absorber.Core.Maps.Features.Network.DynamicFeatureId>();
			// This nested type inside NetworkFeatureCollectionManager is copied byte for byte, so
			// whatever bits it holds travel unchanged. The checker below treats a difference in
			// any of those bits as a change.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedByMemcpy<global::_Absorber.Infrastructure.Network.FeatureCollections.NetworkFeatureCollectionManager.FeatureCollectionFlags>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedValueEquals<global::_Absorber.Infrastructure.Network.FeatureCollections.NetworkFeatureCollectionManager.FeatureCollectionFlags>();
			// A FixedString64Bytes holds at most 61 bytes of UTF-8 text. The fixed-string writer
			// sends a length prefix followed by only the used bytes, so a 5-byte name costs the
			// prefix plus 5 bytes rather than 64.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_FixedString<Unity.Collections.FixedString64Bytes>();
			// Fixed strings compare by their text content through IEquatable, so re-assigning
			// identical text does not mark the variable dirty.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<Unity.Collections.FixedString64Bytes>();
			// A NetworkBehaviourReference<T> is sent through its own NetworkSerialize. It carries
			// the ids that locate a NetworkFeatureCollection component on a spawned network
			// object, not the component's data.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<Unity.Netcode.NetworkBehaviourReference<global::_Absorber.Infrastructure.Network.FeatureCollections.NetworkFeatureCollection>>();
			// Two references to the same component hold the same ids, so the byte comparison finds
			// them equal and no update is sent.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedValueEquals<Unity.Netcode.NetworkBehaviourReference<global::_Absorber.Infrastructure.Network.FeatureCollections.NetworkFeatureCollection>>();
			// FixedString4096Bytes holds up to 4093 bytes of text. With the length-prefixed
			// writer, a 100-byte value sends roughly its 100 bytes, although each held value still
			// occupies 4096 bytes in memory.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_FixedString<Unity.Collections.FixedString4096Bytes>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<Unity.Collections.FixedString4096Bytes>();
			// SequenceState is copied as raw bytes, so both peers must agree on its memory layout.
			// Reordering, adding or resizing its fields changes what the other side reads.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedByMemcpy<global::_Absorber.Infrastructure.Network.Components.NetworkImageSequenceController.SequenceState>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedValueEquals<global::_Absorber.Infrastructure.Network.Components.NetworkImageSequenceController.SequenceState>();
			// A NetworkObjectReference sends the referenced object's network id, not the object
			// itself. The receiver resolves that id against its own spawned objects.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<Unity.Netcode.NetworkObjectReference>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<Unity.Netcode.NetworkObjectReference>();
			// AddressableGuid defines its own wire format in NetworkSerialize and its own equality
			// through IEquatable, so both live entirely in that struct.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<global::_Absorber.Core.Network.Primatives.AddressableGuid>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<global::_Absorber.Core.Network.Primatives.AddressableGuid>();
			// A Vector3 is copied as three 4-byte floats, 12 bytes per value, with no quantization
			// or compression.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedByMemcpy<UnityEngine.Vector3>();
			// Vector3.Equals compares components exactly, unlike the == operator, which tolerates
			// tiny differences. A move of 0.000001 on x therefore counts as a change and is sent.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<UnityEngine.Vector3>();
			// NetworkedTilesetData and MapLocatableGhostState below both pair their own
			// NetworkSerialize with their own Equals, so any change to their fields must be
			// mirrored in both methods.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<global::_Absorber.Core.Network.Primatives.NetworkedTilesetData>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<global::_Absorber.Core.Network.Primatives.NetworkedTilesetData>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<global::_Absorber.Core.Network.Primatives.MapLocatableGhostState>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<global::_Absorber.Core.Network.Primatives.MapLocatableGhostState>();
			// The list serializer writes the element count and then each element through the
			// element type's registered serializer. MapLocatableSaveState is therefore registered
			// on its own just below, and a List<T> variable relies on that pair for its elements.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_List<global::_Absorber.Core.Network.Primatives.MapLocatableSaveState>();
			// Lists compare by content, not by reference: first the counts, then the elements in
			// order through the element checker. A list holding [a, b] therefore differs from one
			// holding [b, a].
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_List<global::_Absorber.Core.Network.Primatives.MapLocatableSaveState>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<global::_Absorber.Core.Network.Primatives.MapLocatableSaveState>();
			// Each MapLocatableSaveState element is compared byte by byte, so inside the list
			// check, one differing byte in one element makes the whole list count as changed.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedValueEquals<global::_Absorber.Core.Network.Primatives.MapLocatableSaveState>();
			// FixedString512Bytes holds up to 509 bytes of UTF-8 text and uses the same
			// length-prefixed writer and content comparison as the other fixed strings.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_FixedString<Unity.Collections.FixedString512Bytes>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<Unity.Collections.FixedString512Bytes>();
			// NetworkedUserStatus is sent as its raw memory image, so its layout must match on
			// every peer.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedByMemcpy<global::_Absorber.Core.User.NetworkedUserStatus>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<global::_Absorber.Core.User.NetworkedUserStatus>();
			// ShareablePropertiesNetworkSerialized writes itself through NetworkSerialize but is
			// compared byte by byte, so what is sent and what counts as a change are decided in
			// different ways.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<global::_Absorber.Settings.Network.ShareablePropertiesNetworkSerialized>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedValueEquals<global::_Absorber.Settings.Network.ShareablePropertiesNetworkSerialized>();
			// RoleFlag is copied and compared as raw bytes, so toggling any single bit in a stored
			// value is both sent and detected as a change.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedByMemcpy<global::_Absorber.Core.Managers.Privileges.RoleFlag>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedValueEquals<global::_Absorber.Core.Managers.Privileges.RoleFlag>();
			// The nested UserPrivilegesEntry of NetworkPrivilegesBridge is copied as raw bytes but
			// compared with its own Equals.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedByMemcpy<global::_Absorber.Infrastructure.Managers.Network.NetworkPrivilegesBridge.UserPrivilegesEntry>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<global::_Absorber.Infrastructure.Managers.Network.NetworkPrivilegesBridge.UserPrivilegesEntry>();
			// The nested OwnershipState of OwnershipStateSingleton serializes itself and compares
			// through IEquatable, like the map and network types that follow.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<global::_Absorber.Infrastructure.Managers.Network.OwnershipStateSingleton.OwnershipState>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<global::_Absorber.Infrastructure.Managers.Network.OwnershipStateSingleton.OwnershipState>();
			// BoolNetcode goes through its own NetworkSerialize, unlike System.Boolean above,
			// which is copied as one raw byte. The two registrations are independent even though
			// both concern bools.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<UnityNetcodePerformanceTools.NetcodeTypes.BoolNetcode>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<UnityNetcodePerformanceTools.NetcodeTypes.BoolNetcode>();
			// NetworkDrawingContainer, NetworkRenderLayer and MapState each supply their own
			// NetworkSerialize and Equals.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<global::_Absorber.Infrastructure.Managers.Network.Tools.DrawingTool.NetworkDrawingContainer>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<global::_Absorber.Infrastructure.Managers.Network.Tools.DrawingTool.NetworkDrawingContainer>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<global::_Absorber.Infrastructure.Managers.Network.Render.RenderLayerManager.NetworkRenderLayer>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<global::_Absorber.Infrastructure.Managers.Network.Render.RenderLayerManager.NetworkRenderLayer>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<global::_Absorber.Infrastructure.Managers.Network.Maps.MapSDKNetworkRPC.MapState>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<global::_Absorber.Infrastructure.Managers.Network.Maps.MapSDKNetworkRPC.MapState>();
			// NetworkVectorLayerData is copied as raw bytes, like the elevation and texture layer
			// data registered further down.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedByMemcpy<global::_Absorber.Infrastructure.Managers.Network.Maps.Layers.NetworkVectorLayerData>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<global::_Absorber.Infrastructure.Managers.Network.Maps.Layers.NetworkVectorLayerData>();
			// The three ActiveFeature types are each registered on their own. Registering one type
			// does nothing for another, so every type used as a network variable value needs its
			// own pair.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<global::_Absorber.Core.Maps.ActiveFeatures.ActiveFeatureId>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<global::_Absorber.Core.Maps.ActiveFeatures.ActiveFeatureId>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<global::_Absorber.Core.Maps.ActiveFeatures.ActiveFeatureGeometry>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<global::_Absorber.Core.Maps.ActiveFeatures.ActiveFeatureGeometry>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<global::_Absorber.Core.Maps.ActiveFeatures.ActiveFeature>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<global::_Absorber.Core.Maps.ActiveFeatures.ActiveFeature>();
			// NetworkElevationLayerData and NetworkTextureLayerData are copied as raw memory
			// images and compared with their own Equals.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedByMemcpy<global::_Absorber.Infrastructure.Managers.Network.Maps.Layers.NetworkElevationLayerData>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<global::_Absorber.Infrastructure.Managers.Network.Maps.Layers.NetworkElevationLayerData>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedByMemcpy<global::_Absorber.Infrastructure.Managers.Network.Maps.Layers.NetworkTextureLayerData>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<global::_Absorber.Infrastructure.Managers.Network.Maps.Layers.NetworkTextureLayerData>();
			// NetworkDrawnPoint writes itself through NetworkSerialize and compares through
			// IEquatable.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<global::_Absorber.Core.Devices.Messages.MessageStructs.NetworkDrawnPoint>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<global::_Absorber.Core.Devices.Messages.MessageStructs.NetworkDrawnPoint>();
			// A Color is copied as four 4-byte floats, 16 bytes per value.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedByMemcpy<UnityEngine.Color>();
			// Color.Equals compares all four channels exactly. A change of 0.001 in alpha alone is
			// enough to send the value.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<UnityEngine.Color>();
			// This NetworkBehaviourReference<T> points at a UniversalNetworkedMapLocatableBridge
			// component and, like the feature-collection reference above, is compared byte by
			// byte.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<Unity.Netcode.NetworkBehaviourReference<global::_Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract.UniversalNetworkedMapLocatableBridge>>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedValueEquals<Unity.Netcode.NetworkBehaviourReference<global::_Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract.UniversalNetworkedMapLocatableBridge>>();
			// The non-generic NetworkBehaviourReference is compared through IEquatable, while the
			// generic references above use the byte comparison.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<Unity.Netcode.NetworkBehaviourReference>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<Unity.Netcode.NetworkBehaviourReference>();
			// The nested MapLocatableNetworkData of LocationMapServiceSync serializes itself and
			// compares through IEquatable.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<global::_Absorber.Infrastructure.Managers.Network.MapLocatable.LocationMapServiceSync.MapLocatableNetworkData>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<global::_Absorber.Infrastructure.Managers.Network.MapLocatable.LocationMapServiceSync.MapLocatableNetworkData>();
			// UnifiedVideoState, VideoWindowState, ContextMenuState and PovScreenRotation are sent
			// as their full memory image, but whether an assignment counts as a change is decided
			// by each type's Equals.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedByMemcpy<global::_Absorber.Infrastructure.Managers.Network.MapLocatable.UnifiedVideoState>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<global::_Absorber.Infrastructure.Managers.Network.MapLocatable.UnifiedVideoState>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedByMemcpy<global::_Absorber.Infrastructure.Managers.Network.MapLocatable.VideoWindowState>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<global::_Absorber.Infrastructure.Managers.Network.MapLocatable.VideoWindowState>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedByMemcpy<global::_Absorber.Infrastructure.Managers.Network.MapLocatable.ContextMenuState>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<global::_Absorber.Infrastructure.Managers.Network.MapLocatable.ContextMenuState>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedByMemcpy<global::_Absorber.Infrastructure.Managers.Network.MapLocatable.PovScreenRotation>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<global::_Absorber.Infrastructure.Managers.Network.MapLocatable.PovScreenRotation>();
			// QuaternionNetcodeEulerByte4 defines its wire format in its own NetworkSerialize, so
			// its size on the wire is set there rather than by its size in memory.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<UnityNetcodePerformanceTools.NetcodeTypes.QuaternionNetcodeEulerByte4>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<UnityNetcodePerformanceTools.NetcodeTypes.QuaternionNetcodeEulerByte4>();
			// MapPropertiesNetworkSerialized, NamedLocation and GuidNetcode each serialize
			// themselves and compare through IEquatable.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<global::_Absorber.Core.Network.MapLocatable.MapPropertiesNetworkSerialized>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<global::_Absorber.Core.Network.MapLocatable.MapPropertiesNetworkSerialized>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<global::_Absorber.Core.Network.Primatives.NamedLocation>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<global::_Absorber.Core.Network.Primatives.NamedLocation>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<UnityNetcodePerformanceTools.NetcodeTypes.GuidNetcode>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<UnityNetcodePerformanceTools.NetcodeTypes.GuidNetcode>();
			// NetworkedWeaponFired writes itself but is compared byte by byte. Assigning an
			// identical value twice sends nothing, while one differing byte sends the whole value.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<global::_Absorber.Core.Devices.Messages.MessageStructs.NetworkedWeaponFired>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedValueEquals<global::_Absorber.Core.Devices.Messages.MessageStructs.NetworkedWeaponFired>();
			// NetworkVideoStreamInformation and SymbolIdentificationCode use their own Equals, so
			// only the fields those methods compare decide when an update goes out.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<global::_Absorber.Core.Devices.Messages.MessageStructs.NetworkVideoStreamInformation>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<global::_Absorber.Core.Devices.Messages.MessageStructs.NetworkVideoStreamInformation>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<global::_Absorber.Core.Services.NatoSymbology.SymbolIdentificationCode>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<global::_Absorber.Core.Services.NatoSymbology.SymbolIdentificationCode>();
			// NetworkedSensorState, NetworkedSafteyStatus, NetworkedMotorsRpm and
			// NetworkedQuaternion pair their own NetworkSerialize with the byte comparison. An
			// update goes out whenever any byte of the new value differs from the old one.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<global::_Absorber.Core.Devices.Messages.MessageStructs.NetworkedSensorState>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedValueEquals<global::_Absorber.Core.Devices.Messages.MessageStructs.NetworkedSensorState>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<global::_Absorber.Core.Devices.Messages.MessageStructs.NetworkedSafteyStatus>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedValueEquals<global::_Absorber.Core.Devices.Messages.MessageStructs.NetworkedSafteyStatus>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<global::_Absorber.Core.Devices.Messages.MessageStructs.NetworkedMotorsRpm>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedValueEquals<global::_Absorber.Core.Devices.Messages.MessageStructs.NetworkedMotorsRpm>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<global::_Absorber.Core.Devices.Messages.MessageStructs.NetworkedQuaternion>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedValueEquals<global::_Absorber.Core.Devices.Messages.MessageStructs.NetworkedQuaternion>();
			// NetworkLocation, the type behind IPositioningJobWrapper.Location, serializes itself
			// and compares through its own Equals.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<global::_Absorber.Core.Network.Primatives.NetworkLocation>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<global::_Absorber.Core.Network.Primatives.NetworkLocation>();
			// NetworkedSeverity uses the byte comparison, so any change in its stored bytes counts
			// as a new value.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<global::_Absorber.Core.Devices.Messages.MessageStructs.NetworkedSeverity>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedValueEquals<global::_Absorber.Core.Devices.Messages.MessageStructs.NetworkedSeverity>();
			// FloatNetcodeHalf serializes itself and compares through IEquatable. This is separate
			// from System.Single, which is copied as 4 raw bytes.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<UnityNetcodePerformanceTools.NetcodeTypes.FloatNetcodeHalf>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<UnityNetcodePerformanceTools.NetcodeTypes.FloatNetcodeHalf>();
			// NetworkedHeading, NetworkedForceIdentifier and NetworkedDamageState pair their own
			// NetworkSerialize with the byte comparison.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<global::_Absorber.Core.Devices.Messages.MessageStructs.NetworkedHeading>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedValueEquals<global::_Absorber.Core.Devices.Messages.MessageStructs.NetworkedHeading>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<global::_Absorber.Core.Devices.Messages.MessageStructs.NetworkedForceIdentifier>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedValueEquals<global::_Absorber.Core.Devices.Messages.MessageStructs.NetworkedForceIdentifier>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<global::_Absorber.Core.Devices.Messages.MessageStructs.NetworkedDamageState>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedValueEquals<global::_Absorber.Core.Devices.Messages.MessageStructs.NetworkedDamageState>();
			// NetworkedCameraInformation and NetworkedBatteryStatus compare through their own
			// Equals rather than by bytes.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<global::_Absorber.Core.Devices.Messages.MessageStructs.NetworkedCameraInformation>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<global::_Absorber.Core.Devices.Messages.MessageStructs.NetworkedCameraInformation>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<global::_Absorber.Core.Devices.Messages.MessageStructs.NetworkedBatteryStatus>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<global::_Absorber.Core.Devices.Messages.MessageStructs.NetworkedBatteryStatus>();
			// NetworkedAnimationType uses its own NetworkSerialize with the byte comparison.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<global::_Absorber.Core.Devices.Messages.MessageStructs.NetworkedAnimationType>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedValueEquals<global::_Absorber.Core.Devices.Messages.MessageStructs.NetworkedAnimationType>();
			// The nested NetcodeTileStatus of TilesetNetworkManager serializes itself and compares
			// through IEquatable.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<global::_Absorber.Infrastructure.Managers.Map.TilesetNetworkManager.NetcodeTileStatus>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<global::_Absorber.Infrastructure.Managers.Map.TilesetNetworkManager.NetcodeTileStatus>();
			// The dictionary serializer writes the entry count and then each key and value through
			// their registered serializers. The key type, FixedString128Bytes, and the value type,
			// NetworkBehaviourReference, are registered in the two pairs that follow.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_Dictionary<Unity.Collections.FixedString128Bytes, Unity.Netcode.NetworkBehaviourReference>();
			// Dictionaries compare by entries, not by reference: the counts must match and each
			// key must map to an equal value. Two dictionaries with the same entries inserted in a
			// different order are therefore equal.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_Dictionary<Unity.Collections.FixedString128Bytes, Unity.Netcode.NetworkBehaviourReference>();
			// FixedString128Bytes holds up to 125 bytes of text and serves as the dictionary key.
			// Keys are written with the length prefix and only their used bytes.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_FixedString<Unity.Collections.FixedString128Bytes>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<Unity.Collections.FixedString128Bytes>();
			// NetworkBehaviourReference is the dictionary's value type, registered here with the
			// same serializer and checker as earlier.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<Unity.Netcode.NetworkBehaviourReference>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<Unity.Netcode.NetworkBehaviourReference>();
			// NetAlignmentSpaceOrigin is registered last. Another type is added the same way, with
			// a serializer call and an equality call that share its type argument.
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeSerializer_UnmanagedINetworkSerializable<global::_Absorber.Core.Network.Primatives.NetAlignmentSpaceOrigin>();
			Unity.Netcode.NetworkVariableSerializationTypedInitializers.InitializeEqualityChecker_UnmanagedIEquatable<global::_Absorber.Core.Network.Primatives.NetAlignmentSpaceOrigin>();
		}
	} //class NetworkVariableSerializationHelper
} // namespace __GEN
/* =========================================================
 * == Rider Scripting Helpers (so many parens!)
 * ========================================================= */
// Unity.Netcode.NetworkVariableSerialization`1[Single]
// Unity.Netcode.NetworkVariableSerialization`1[Boolean]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Core.Services.Weather.Data.WeatherDataNetworked]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Core.Maps.Features.Network.NativeFeature]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Core.Maps.Features.Network.DynamicFeatureId]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Infrastructure.Network.FeatureCollections.NetworkFeatureCollectionManager+FeatureCollectionFlags]
// Unity.Netcode.NetworkVariableSerialization`1[Unity.Collections.FixedString64Bytes]
// Unity.Netcode.NetworkVariableSerialization`1[Unity.Netcode.NetworkBehaviourReference`1[_Absorber.Infrastructure.Network.FeatureCollections.NetworkFeatureCollection]]
// Unity.Netcode.NetworkVariableSerialization`1[Unity.Collections.FixedString4096Bytes]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Infrastructure.Network.Components.NetworkImageSequenceController+SequenceState]
// Unity.Netcode.NetworkVariableSerialization`1[Unity.Netcode.NetworkObjectReference]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Core.Network.Primatives.AddressableGuid]
// Unity.Netcode.NetworkVariableSerialization`1[UnityEngine.Vector3]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Core.Network.Primatives.NetworkedTilesetData]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Core.Network.Primatives.MapLocatableGhostState]
// Unity.Netcode.NetworkVariableSerialization`1[System.Collections.Generic.List`1[_Absorber.Core.Network.Primatives.MapLocatableSaveState]]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Core.Network.Primatives.MapLocatableSaveState]
// Unity.Netcode.NetworkVariableSerialization`1[Unity.Collections.FixedString512Bytes]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Core.User.NetworkedUserStatus]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Settings.Network.ShareablePropertiesNetworkSerialized]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Core.Managers.Privileges.RoleFlag]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Infrastructure.Managers.Network.NetworkPrivilegesBridge+UserPrivilegesEntry]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Infrastructure.Managers.Network.OwnershipStateSingleton+OwnershipState]
// Unity.Netcode.NetworkVariableSerialization`1[UnityNetcodePerformanceTools.NetcodeTypes.BoolNetcode]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Infrastructure.Managers.Network.Tools.DrawingTool.NetworkDrawingContainer]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Infrastructure.Managers.Network.Render.RenderLayerManager+NetworkRenderLayer]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Infrastructure.Managers.Network.Maps.MapSDKNetworkRPC+MapState]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Infrastructure.Managers.Network.Maps.Layers.NetworkVectorLayerData]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Core.Maps.ActiveFeatures.ActiveFeatureId]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Core.Maps.ActiveFeatures.ActiveFeatureGeometry]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Core.Maps.ActiveFeatures.ActiveFeature]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Infrastructure.Managers.Network.Maps.Layers.NetworkElevationLayerData]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Infrastructure.Managers.Network.Maps.Layers.NetworkTextureLayerData]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Core.Devices.Messages.MessageStructs.NetworkDrawnPoint]
// Unity.Netcode.NetworkVariableSerialization`1[UnityEngine.Color]
// Unity.Netcode.NetworkVariableSerialization`1[Unity.Netcode.NetworkBehaviourReference`1[_Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract.UniversalNetworkedMapLocatableBridge]]
// Unity.Netcode.NetworkVariableSerialization`1[Unity.Netcode.NetworkBehaviourReference]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Infrastructure.Managers.Network.MapLocatable.LocationMapServiceSync+MapLocatableNetworkData]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Infrastructure.Managers.Network.MapLocatable.UnifiedVideoState]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Infrastructure.Managers.Network.MapLocatable.VideoWindowState]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Infrastructure.Managers.Network.MapLocatable.ContextMenuState]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Infrastructure.Managers.Network.MapLocatable.PovScreenRotation]
// Unity.Netcode.NetworkVariableSerialization`1[UnityNetcodePerformanceTools.NetcodeTypes.QuaternionNetcodeEulerByte4]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Core.Network.MapLocatable.MapPropertiesNetworkSerialized]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Core.Network.Primatives.NamedLocation]
// Unity.Netcode.NetworkVariableSerialization`1[UnityNetcodePerformanceTools.NetcodeTypes.GuidNetcode]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Core.Devices.Messages.MessageStructs.NetworkedWeaponFired]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Core.Devices.Messages.MessageStructs.NetworkVideoStreamInformation]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Core.Services.NatoSymbology.SymbolIdentificationCode]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Core.Devices.Messages.MessageStructs.NetworkedSensorState]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Core.Devices.Messages.MessageStructs.NetworkedSafteyStatus]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Core.Devices.Messages.MessageStructs.NetworkedMotorsRpm]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Core.Devices.Messages.MessageStructs.NetworkedQuaternion]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Core.Network.Primatives.NetworkLocation]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Core.Devices.Messages.MessageStructs.NetworkedSeverity]
// Unity.Netcode.NetworkVariableSerialization`1[UnityNetcodePerformanceTools.NetcodeTypes.FloatNetcodeHalf]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Core.Devices.Messages.MessageStructs.NetworkedHeading]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Core.Devices.Messages.MessageStructs.NetworkedForceIdentifier]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Core.Devices.Messages.MessageStructs.NetworkedDamageState]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Core.Devices.Messages.MessageStructs.NetworkedCameraInformation]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Core.Devices.Messages.MessageStructs.NetworkedBatteryStatus]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Core.Devices.Messages.MessageStructs.NetworkedAnimationType]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Infrastructure.Managers.Map.TilesetNetworkManager+NetcodeTileStatus]
// Unity.Netcode.NetworkVariableSerialization`1[System.Collections.Generic.Dictionary`2[Unity.Collections.FixedString128Bytes,Unity.Netcode.NetworkBehaviourReference]]
// Unity.Netcode.NetworkVariableSerialization`1[Unity.Collections.FixedString128Bytes]
// Unity.Netcode.NetworkVariableSerialization`1[Unity.Netcode.NetworkBehaviourReference]
// Unity.Netcode.NetworkVariableSerialization`1[_Absorber.Core.Network.Primatives.NetAlignmentSpaceOrigin]
