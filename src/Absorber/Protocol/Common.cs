/*
 * Defines two protobuf message classes that read and write the proto3 wire format: one holds a
 * strike's position and firing settings, the other asks for a number of objects to be spawned in a
 * formation. Each class keeps its values in private backing fields. WriteTo emits only non-default
 * values, CalculateSize counts bytes under the same conditions, and MergeFrom(CodedInputStream)
 * reads values back by matching wire tags. Tags the class doesn't recognise go into _unknownFields
 * so they survive a parse-and-write round trip. The copy constructor, Equals, GetHashCode,
 * WriteTo, CalculateSize and both MergeFrom overloads each list every field, so a new field must
 * be added to all of them together.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Absorber.Protocol {

  /// <summary>
  ///    ************************************ ARTILLERY STRIKE
  /// </summary>
  public sealed partial class ArtilleryStrikeRequest : pb::IMessage<ArtilleryStrikeRequest>
  {
    /// <summary>
    /// One shared parser whose factory makes a fresh empty message for each parse; the parse then
    /// fills it through MergeFrom(CodedInputStream).
    /// </summary>
    private static readonly pb::MessageParser<ArtilleryStrikeRequest> _parser = new pb::MessageParser<ArtilleryStrikeRequest>(() => new ArtilleryStrikeRequest());
    /// <summary>
    /// Stays null until a field with an unrecognised tag is read or merged in, which is why every
    /// method below checks for null or goes through UnknownFieldSet helpers.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>Field number for the "strikeType" field.</summary>
    public const int StrikeTypeFieldNumber = 1;

    /// <summary>Field number for the "latitude" field.</summary>
    public const int LatitudeFieldNumber = 2;
    /// <summary>
    /// Proto3 double with no presence flag: 0 counts as unset and is not written.
    /// </summary>
    private double latitude_;

    /// <summary>Field number for the "longitude" field.</summary>
    public const int LongitudeFieldNumber = 3;
    private double longitude_;

    /// <summary>Field number for the "altitude" field.</summary>
    public const int AltitudeFieldNumber = 4;
    private float altitude_;

    /// <summary>Field number for the "radius" field.</summary>
    public const int RadiusFieldNumber = 5;
    /// <summary>
    /// The uint fields are varint-encoded, so the wire size depends on the value: a radius of 100
    /// takes one byte, 300 takes two.
    /// </summary>
    private uint radius_;

    /// <summary>Field number for the "rounds" field.</summary>
    public const int RoundsFieldNumber = 6;
    private uint rounds_;

    /// <summary>Field number for the "guns" field.</summary>
    public const int GunsFieldNumber = 7;
    private uint guns_;

    /// <summary>Field number for the "rounds_delay" field.</summary>
    public const int RoundsDelayFieldNumber = 8;
    private uint roundsDelay_;

    /// <summary>Field number for the "reload" field.</summary>
    public const int ReloadFieldNumber = 9;
    private uint reload_;

    /// <summary>Field number for the "start_delay" field.</summary>
    public const int StartDelayFieldNumber = 10;
    private uint startDelay_;

    /// <summary>Field number for the "plane_type" field.</summary>
    public const int PlaneTypeFieldNumber = 11;

    /// <summary>Field number for the "plane_direction" field.</summary>
    public const int PlaneDirectionFieldNumber = 12;
    private uint planeDirection_;

    /// <summary>Field number for the "condition_command" field.</summary>
    public const int ConditionCommandFieldNumber = 13;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<ArtilleryStrikeRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Fetches this message's descriptor by its position, 44, in the MessageTypes list of the
      // descriptor built by CommonReflection.
      get { return global::Absorber.Protocol.CommonReflection.Descriptor.MessageTypes[44]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      // Lets code holding only an IMessage reach the same static descriptor.
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ArtilleryStrikeRequest() {
      // OnConstruction is a partial hook; if no other part of the class implements it, C# drops
      // the call entirely.
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ArtilleryStrikeRequest(ArtilleryStrikeRequest other) : this() {
      // Copies each declared field by value; the strings are immutable, so sharing them cannot tie
      // the two messages together.
      strikeType_ = other.strikeType_;
      latitude_ = other.latitude_;
      longitude_ = other.longitude_;
      altitude_ = other.altitude_;
      radius_ = other.radius_;
      rounds_ = other.rounds_;
      guns_ = other.guns_;
      roundsDelay_ = other.roundsDelay_;
      reload_ = other.reload_;
      startDelay_ = other.startDelay_;
      planeType_ = other.planeType_;
      planeDirection_ = other.planeDirection_;
      conditionCommand_ = other.conditionCommand_;
      // Unknown fields go through UnknownFieldSet.Clone instead of sharing the source's reference.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
      // The hook runs a second time here, because this() already ran it once before the fields
      // were copied.
      OnConstruction();
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ArtilleryStrikeRequest Clone() {
      // Delegates to the copy constructor, so any field missing from that constructor is also
      // missing from clones.
      return new ArtilleryStrikeRequest(this);
    }

    /// <summary>
    /// Strings start as "" and the setter rejects null, so the Length checks in the methods below
    /// never meet a null.
    /// </summary>
    private string strikeType_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string StrikeType {
      get { return strikeType_; }
      set {
        // ProtoPreconditions.CheckNotNull throws ArgumentNullException for null, which keeps the
        // non-null rule the rest of the class depends on.
        strikeType_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public double Latitude {
      get { return latitude_; }
      set {
        latitude_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public double Longitude {
      get { return longitude_; }
      set {
        longitude_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public float Altitude {
      get { return altitude_; }
      set {
        altitude_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint Radius {
      get { return radius_; }
      set {
        radius_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint Rounds {
      get { return rounds_; }
      set {
        rounds_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint Guns {
      get { return guns_; }
      set {
        guns_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint RoundsDelay {
      get { return roundsDelay_; }
      set {
        roundsDelay_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint Reload {
      get { return reload_; }
      set {
        reload_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint StartDelay {
      get { return startDelay_; }
      set {
        startDelay_ = value;
      }
    }

    /// <summary>
    /// Same non-null string rule as StrikeType.
    /// </summary>
    private string planeType_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string PlaneType {
      get { return planeType_; }
      set {
        planeType_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint PlaneDirection {
      get { return planeDirection_; }
      set {
        planeDirection_ = value;
      }
    }

    /// <summary>
    /// Same non-null string rule as StrikeType; it is serialized as field 13.
    /// </summary>
    private string conditionCommand_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ConditionCommand {
      get { return conditionCommand_; }
      set {
        conditionCommand_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      // A non-matching type turns into null through "as", so it takes the null branch and compares
      // unequal.
      return Equals(other as ArtilleryStrikeRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(ArtilleryStrikeRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      // Identity shortcut, which also makes a message equal to itself even when a double field
      // holds NaN.
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (StrikeType != other.StrikeType) return false;
      // Bitwise comparison: NaN equals a NaN with the same bits, and 0.0 differs from -0.0, which
      // is not how == behaves.
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Latitude, other.Latitude)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Longitude, other.Longitude)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(Altitude, other.Altitude)) return false;
      if (Radius != other.Radius) return false;
      if (Rounds != other.Rounds) return false;
      if (Guns != other.Guns) return false;
      if (RoundsDelay != other.RoundsDelay) return false;
      if (Reload != other.Reload) return false;
      if (StartDelay != other.StartDelay) return false;
      if (PlaneType != other.PlaneType) return false;
      if (PlaneDirection != other.PlaneDirection) return false;
      if (ConditionCommand != other.ConditionCommand) return false;
      // The static object.Equals handles null on either side, so a message with no unknown fields
      // differs from one whose set holds entries.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Starts at 1 and XORs in only non-default fields, so an unset field and a field set to its
      // default hash the same.
      int hash = 1;
      if (StrikeType.Length != 0) hash ^= StrikeType.GetHashCode();
      // -0.0 equals 0D under !=, so it is skipped just like 0; Equals tells the two apart, but a
      // shared hash for unequal values is allowed.
      if (Latitude != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Latitude);
      if (Longitude != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Longitude);
      if (Altitude != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(Altitude);
      if (Radius != 0) hash ^= Radius.GetHashCode();
      if (Rounds != 0) hash ^= Rounds.GetHashCode();
      if (Guns != 0) hash ^= Guns.GetHashCode();
      if (RoundsDelay != 0) hash ^= RoundsDelay.GetHashCode();
      if (Reload != 0) hash ^= Reload.GetHashCode();
      if (StartDelay != 0) hash ^= StartDelay.GetHashCode();
      if (PlaneType.Length != 0) hash ^= PlaneType.GetHashCode();
      if (PlaneDirection != 0) hash ^= PlaneDirection.GetHashCode();
      if (ConditionCommand.Length != 0) hash ^= ConditionCommand.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Renders the message as JSON for logs and debugging, not as a wire encoding.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // Empty strings are proto3 defaults and are left out of the output.
      if (StrikeType.Length != 0) {
        // Tag 10 is field 1 shifted left by 3, ORed with wire type 2 (length-delimited).
        output.WriteRawTag(10);
        output.WriteString(StrikeType);
      }
      // A value of -0.0 also fails this test and is not written, so it parses back as 0.
      if (Latitude != 0D) {
        // Tag 17 is (2 << 3) | 1: field 2 as a fixed 64-bit value.
        output.WriteRawTag(17);
        output.WriteDouble(Latitude);
      }
      if (Longitude != 0D) {
        output.WriteRawTag(25);
        output.WriteDouble(Longitude);
      }
      if (Altitude != 0F) {
        // Tag 37 is (4 << 3) | 5: field 4 as a fixed 32-bit float.
        output.WriteRawTag(37);
        output.WriteFloat(Altitude);
      }
      if (Radius != 0) {
        // Tag 40 is (5 << 3) | 0, a varint; fields 6 to 10 follow the same pattern as 48, 56, 64,
        // 72 and 80.
        output.WriteRawTag(40);
        output.WriteUInt32(Radius);
      }
      if (Rounds != 0) {
        output.WriteRawTag(48);
        output.WriteUInt32(Rounds);
      }
      if (Guns != 0) {
        output.WriteRawTag(56);
        output.WriteUInt32(Guns);
      }
      if (RoundsDelay != 0) {
        output.WriteRawTag(64);
        output.WriteUInt32(RoundsDelay);
      }
      if (Reload != 0) {
        output.WriteRawTag(72);
        output.WriteUInt32(Reload);
      }
      if (StartDelay != 0) {
        output.WriteRawTag(80);
        output.WriteUInt32(StartDelay);
      }
      if (PlaneType.Length != 0) {
        // Tag 90 is (11 << 3) | 2, a length-delimited string.
        output.WriteRawTag(90);
        output.WriteString(PlaneType);
      }
      if (PlaneDirection != 0) {
        // Tag 96 is (12 << 3) | 0, a varint.
        output.WriteRawTag(96);
        output.WriteUInt32(PlaneDirection);
      }
      if (ConditionCommand.Length != 0) {
        // Tag 106 is (13 << 3) | 2; it is still under 128, so the tag takes one byte.
        output.WriteRawTag(106);
        output.WriteString(ConditionCommand);
      }
      if (_unknownFields != null) {
        // Unknown fields are written after all known ones, whatever position they held in the
        // input.
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      // Each condition must match WriteTo exactly; otherwise the size predicted for a buffer will
      // not match the bytes actually written.
      int size = 0;
      if (StrikeType.Length != 0) {
        // The leading 1 is the one-byte tag; ComputeStringSize adds the length prefix and UTF-8
        // bytes, so "abc" costs 1 + 1 + 3 = 5.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(StrikeType);
      }
      if (Latitude != 0D) {
        // Doubles take a fixed 8 bytes whatever their value, plus one tag byte.
        size += 1 + 8;
      }
      if (Longitude != 0D) {
        size += 1 + 8;
      }
      if (Altitude != 0F) {
        size += 1 + 4;
      }
      if (Radius != 0) {
        // Example: Radius 300 needs a 2-byte varint, so this adds 3.
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Radius);
      }
      if (Rounds != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Rounds);
      }
      if (Guns != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Guns);
      }
      if (RoundsDelay != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(RoundsDelay);
      }
      if (Reload != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Reload);
      }
      if (StartDelay != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(StartDelay);
      }
      if (PlaneType.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(PlaneType);
      }
      if (PlaneDirection != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(PlaneDirection);
      }
      if (ConditionCommand.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ConditionCommand);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(ArtilleryStrikeRequest other) {
      // Merging null leaves this message as it is.
      if (other == null) {
        return;
      }
      // Only non-default values overwrite, so a merge cannot reset a field: if other.Rounds is 0,
      // this.Rounds keeps its value.
      if (other.StrikeType.Length != 0) {
        StrikeType = other.StrikeType;
      }
      if (other.Latitude != 0D) {
        Latitude = other.Latitude;
      }
      if (other.Longitude != 0D) {
        Longitude = other.Longitude;
      }
      if (other.Altitude != 0F) {
        Altitude = other.Altitude;
      }
      if (other.Radius != 0) {
        Radius = other.Radius;
      }
      if (other.Rounds != 0) {
        Rounds = other.Rounds;
      }
      if (other.Guns != 0) {
        Guns = other.Guns;
      }
      if (other.RoundsDelay != 0) {
        RoundsDelay = other.RoundsDelay;
      }
      if (other.Reload != 0) {
        Reload = other.Reload;
      }
      if (other.StartDelay != 0) {
        StartDelay = other.StartDelay;
      }
      if (other.PlaneType.Length != 0) {
        PlaneType = other.PlaneType;
      }
      if (other.PlaneDirection != 0) {
        PlaneDirection = other.PlaneDirection;
      }
      if (other.ConditionCommand.Length != 0) {
        ConditionCommand = other.ConditionCommand;
      }
      // Unknown fields from both messages are combined, not replaced.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or of the current length limit, which ends the
      // loop.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag not listed below is stored, including a known field number sent with another
            // wire type: field 2 sent as a varint (tag 16) lands here, not in Latitude.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            // If a field appears more than once, each read overwrites the last, so the final
            // occurrence wins.
            StrikeType = input.ReadString();
            break;
          }
          case 17: {
            Latitude = input.ReadDouble();
            break;
          }
          case 25: {
            Longitude = input.ReadDouble();
            break;
          }
          case 37: {
            // Reads exactly 4 bytes, matching the fixed-size 37 tag written for Altitude.
            Altitude = input.ReadFloat();
            break;
          }
          case 40: {
            Radius = input.ReadUInt32();
            break;
          }
          case 48: {
            Rounds = input.ReadUInt32();
            break;
          }
          case 56: {
            Guns = input.ReadUInt32();
            break;
          }
          case 64: {
            RoundsDelay = input.ReadUInt32();
            break;
          }
          case 72: {
            Reload = input.ReadUInt32();
            break;
          }
          case 80: {
            StartDelay = input.ReadUInt32();
            break;
          }
          case 90: {
            PlaneType = input.ReadString();
            break;
          }
          case 96: {
            PlaneDirection = input.ReadUInt32();
            break;
          }
          case 106: {
            // Goes through the property setter, so the same non-null rule applies while parsing.
            ConditionCommand = input.ReadString();
            break;
          }
        }
      }
    }
  }

  /// <summary>
  ///    ************************************  Spawn Multi Objects 
  /// </summary>
  public sealed partial class SpawnMultiObjectsRequest : pb::IMessage<SpawnMultiObjectsRequest>
  {
    /// <summary>
    /// Shared parser for this type, built the same way as the one for ArtilleryStrikeRequest.
    /// </summary>
    private static readonly pb::MessageParser<SpawnMultiObjectsRequest> _parser = new pb::MessageParser<SpawnMultiObjectsRequest>(() => new SpawnMultiObjectsRequest());
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>Field number for the "scenarioId" field.</summary>
    public const int ScenarioIdFieldNumber = 1;

    /// <summary>Field number for the "sensorType" field.</summary>
    public const int SensorTypeFieldNumber = 2;
    /// <summary>
    /// SensorType.Other serves as the default for this field: it is not written, hashed or merged.
    /// </summary>
    private global::Absorber.Protocol.SensorType sensorType_ = global::Absorber.Protocol.SensorType.Other;

    /// <summary>Field number for the "count" field.</summary>
    public const int CountFieldNumber = 3;
    /// <summary>
    /// Signed int32; negative counts are written as 10-byte varints.
    /// </summary>
    private int count_;

    /// <summary>Field number for the "distanceBetweenObjects" field.</summary>
    public const int DistanceBetweenObjectsFieldNumber = 4;
    private float distanceBetweenObjects_;

    /// <summary>Field number for the "formationType" field.</summary>
    public const int FormationTypeFieldNumber = 5;
    /// <summary>
    /// Circle is the enum's 0 value and this field's default, so a request with Circle puts nothing
    /// on the wire for field 5.
    /// </summary>
    private global::Absorber.Protocol.SpawnMultiObjectsRequest.Types.Formation formationType_ = global::Absorber.Protocol.SpawnMultiObjectsRequest.Types.Formation.Circle;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<SpawnMultiObjectsRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Descriptor at position 45, the entry after ArtilleryStrikeRequest's 44.
      get { return global::Absorber.Protocol.CommonReflection.Descriptor.MessageTypes[45]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public SpawnMultiObjectsRequest() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public SpawnMultiObjectsRequest(SpawnMultiObjectsRequest other) : this() {
      // Copies each of the five fields; the enums and numbers are values and the string is
      // immutable.
      scenarioId_ = other.scenarioId_;
      sensorType_ = other.sensorType_;
      count_ = other.count_;
      distanceBetweenObjects_ = other.distanceBetweenObjects_;
      formationType_ = other.formationType_;
      // Unknown fields go through UnknownFieldSet.Clone, as in ArtilleryStrikeRequest.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
      OnConstruction();
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public SpawnMultiObjectsRequest Clone() {
      return new SpawnMultiObjectsRequest(this);
    }

    private string scenarioId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ScenarioId {
      get { return scenarioId_; }
      set {
        // Null is rejected, so ScenarioId.Length is safe to read throughout the class.
        scenarioId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Absorber.Protocol.SensorType SensorType {
      get { return sensorType_; }
      set {
        sensorType_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int Count {
      get { return count_; }
      set {
        count_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public float DistanceBetweenObjects {
      get { return distanceBetweenObjects_; }
      set {
        distanceBetweenObjects_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Absorber.Protocol.SpawnMultiObjectsRequest.Types.Formation FormationType {
      get { return formationType_; }
      set {
        formationType_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as SpawnMultiObjectsRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(SpawnMultiObjectsRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ScenarioId != other.ScenarioId) return false;
      if (SensorType != other.SensorType) return false;
      if (Count != other.Count) return false;
      // Bitwise float comparison, so NaN matches NaN with the same bits and 0.0 differs from -0.0.
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(DistanceBetweenObjects, other.DistanceBetweenObjects)) return false;
      if (FormationType != other.FormationType) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (ScenarioId.Length != 0) hash ^= ScenarioId.GetHashCode();
      // Default enum values are skipped, matching what WriteTo leaves out.
      if (SensorType != global::Absorber.Protocol.SensorType.Other) hash ^= SensorType.GetHashCode();
      if (Count != 0) hash ^= Count.GetHashCode();
      if (DistanceBetweenObjects != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(DistanceBetweenObjects);
      // Circle is skipped because it is the default and is never written.
      if (FormationType != global::Absorber.Protocol.SpawnMultiObjectsRequest.Types.Formation.Circle) hash ^= FormationType.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (ScenarioId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(ScenarioId);
      }
      if (SensorType != global::Absorber.Protocol.SensorType.Other) {
        // Tag 16 is (2 << 3) | 0: enums travel as varints.
        output.WriteRawTag(16);
        // The enum is cast to its integer, so a number outside the declared members is still
        // written as that number.
        output.WriteEnum((int) SensorType);
      }
      if (Count != 0) {
        // Tag 24 is (3 << 3) | 0, a varint.
        output.WriteRawTag(24);
        output.WriteInt32(Count);
      }
      if (DistanceBetweenObjects != 0F) {
        // Tag 37 is (4 << 3) | 5, a fixed 32-bit float.
        output.WriteRawTag(37);
        output.WriteFloat(DistanceBetweenObjects);
      }
      if (FormationType != global::Absorber.Protocol.SpawnMultiObjectsRequest.Types.Formation.Circle) {
        // Tag 40 is (5 << 3) | 0; Box is written as the bytes 40 and 1, while Circle writes
        // nothing.
        output.WriteRawTag(40);
        output.WriteEnum((int) FormationType);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (ScenarioId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ScenarioId);
      }
      if (SensorType != global::Absorber.Protocol.SensorType.Other) {
        // The enum is sized as its integer varint, so any member here fits in one byte after the
        // tag.
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) SensorType);
      }
      if (Count != 0) {
        // Example: Count -1 takes a 10-byte varint, so this adds 11.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Count);
      }
      if (DistanceBetweenObjects != 0F) {
        // Floats take a fixed 4 bytes plus one tag byte.
        size += 1 + 4;
      }
      if (FormationType != global::Absorber.Protocol.SpawnMultiObjectsRequest.Types.Formation.Circle) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) FormationType);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(SpawnMultiObjectsRequest other) {
      if (other == null) {
        return;
      }
      if (other.ScenarioId.Length != 0) {
        ScenarioId = other.ScenarioId;
      }
      // Because Other is skipped, a merge can never switch this field back to Other once it holds
      // another value.
      if (other.SensorType != global::Absorber.Protocol.SensorType.Other) {
        SensorType = other.SensorType;
      }
      if (other.Count != 0) {
        Count = other.Count;
      }
      if (other.DistanceBetweenObjects != 0F) {
        DistanceBetweenObjects = other.DistanceBetweenObjects;
      }
      // Likewise, merging cannot reset FormationType to Circle.
      if (other.FormationType != global::Absorber.Protocol.SpawnMultiObjectsRequest.Types.Formation.Circle) {
        FormationType = other.FormationType;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Unrecognised tags, or known numbers sent with another wire type, are kept for
            // re-serialization.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            ScenarioId = input.ReadString();
            break;
          }
          case 16: {
            // The integer is cast without checking, so an unknown number is kept as that value
            // rather than rejected.
            SensorType = (global::Absorber.Protocol.SensorType) input.ReadEnum();
            break;
          }
          case 24: {
            Count = input.ReadInt32();
            break;
          }
          case 37: {
            DistanceBetweenObjects = input.ReadFloat();
            break;
          }
          case 40: {
            // Same unchecked cast: a Formation number above 3 is stored as it is.
            FormationType = (global::Absorber.Protocol.SpawnMultiObjectsRequest.Types.Formation) input.ReadEnum();
            break;
          }
        }
      }
    }

    #region Nested types
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static partial class Types {
      /// <summary>
      /// Its values run from 0 to 3; Circle = 0 is the default the message skips. OriginalName
      /// keeps the schema's names for the JSON formatter.
      /// </summary>
      public enum Formation {
        [pbr::OriginalName("Circle")] Circle = 0,
        [pbr::OriginalName("Box")] Box = 1,
        [pbr::OriginalName("Sphere")] Sphere = 2,
        [pbr::OriginalName("Cube")] Cube = 3,
      }

    }
    #endregion

  }

}

#endregion Designer generated code
