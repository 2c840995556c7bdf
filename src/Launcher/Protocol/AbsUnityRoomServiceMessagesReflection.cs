/*
 * Defines the Protocol Buffers plumbing for a set of room, user, table and launch messages, and
 * fully implements one of them, PlatformStatus. The static holder builds one shared file
 * descriptor the first time it is touched, from embedded descriptor bytes and three dependency
 * descriptors. It also binds each message name to its CLR type, parser and property names.
 * PlatformStatus holds six scalar fields with proto3 defaults: WriteTo and CalculateSize serialize
 * it, the static Parser and MergeFrom(CodedInputStream) read it back, and _unknownFields keeps
 * unrecognized tags so a parse-then-write round trip keeps them.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Launcher.Protocol {

  /// <summary>Holder for reflection information generated from AbsUnityRoomServiceMessages.proto</summary>
  public static class AbsUnityRoomServiceMessagesReflection {

    #region Descriptor
    /// <summary>File descriptor for AbsUnityRoomServiceMessages.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Set only by the static constructor, which the runtime runs before any static member is
      // first used, so callers see a fully built descriptor rather than null unless that
      // constructor threw.
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs once per process, and the runtime runs it thread-safely; every message Descriptor
    /// property in this namespace reaches it through Descriptor, so the first message use pays the
    /// build cost.
    /// </summary>
    static AbsUnityRoomServiceMessagesReflection() {
      // Joins the chunks into one base64 string and decodes it into serialized descriptor bytes;
      // these bytes must be kept exactly as they are, since any edit either fails parsing or no
      // longer lines up with the type list below.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CiFBYnNVbml0eVJvb21TZXJ2aWNlTWVzc2FnZXMucHJvdG8SD2Fic3Byb3Rv",
            "LmNvbW1vbhoNQWJzQ29yZS5wcm90bxofZ29vZ2xlL3Byb3RvYnVmL3RpbWVz",
            "dGFtcC5wcm90bxoZZ29vZ2xlL3Byb3RvYnVmL2FueS5wcm90byKlAQoOUGxh",
            "dGZvcm1TdGF0dXMSKwoEVHlwZRgBIAEoDjIdLmFic3Byb3RvLmNvbW1vbi5Q",
            "bGF0Zm9ybVR5cGUSCgoCSVAYAiABKAkSFgoOUlNTSVBlcmNlbnRhZ2UYAyAB",
            "KA0SGQoRQmF0dGVyeVBlcmNlbnRhZ2UYBCABKA0SEgoKSXNDaGFyZ2luZxgF",
            "IAEoCBITCgtJc1JlY29yZGluZxgGIAEoCCLzAQoKVXNlclN0YXR1cxItCglU",
            "aW1lc3RhbXAYASABKAsyGi5nb29nbGUucHJvdG9idWYuVGltZXN0YW1wEg4K",
            "BlVzZXJJZBgCIAEoDRIxCghQbGF0Zm9ybRgEIAEoCzIfLmFic3Byb3RvLmNv",
            "bW1vbi5QbGF0Zm9ybVN0YXR1cxIQCghVc2VyTmFtZRgFIAEoCRIXCg9Vc2Vy",
            "SXNTcGVjdGF0b3IYBiABKAgSDwoHSXNNdXRlZBgHIAEoCBI3CgpQcml2aWxl",
            "Z2VzGAMgASgLMiMuYWJzcHJvdG8uY29tbW9uLlVzZXJQcml2aWxlZ2VzRmxh",
            "ZyKyAgoKUm9vbVN0YXR1cxItCglUaW1lc3RhbXAYASABKAsyGi5nb29nbGUu",
            "cHJvdG9idWYuVGltZXN0YW1wEg4KBlJvb21JZBgCIAEoDRIQCghSb29tTmFt",
            "ZRgDIAEoCRIVCg1UaW1lQWN0aXZlU2VjGAQgASgEEhEKCVNjZW5lTmFtZRgF",
            "IAEoCRIWCg5Db25uZWN0ZWRVc2VycxgGIAEoDRITCgtIYXNJbnRlcm5ldBgH",
            "IAEoCBIUCgxIYXNHZW9TZXJ2ZXIYCCABKAgSFgoOSGFzVmlkZW9TZXJ2ZXIY",
            "CSABKAgSFQoNSGFzRmlsZVNlcnZlchgKIAEoCBI3CgpQcml2aWxlZ2VzGAsg",
            "ASgLMiMuYWJzcHJvdG8uY29tbW9uLlJvb21Qcml2aWxlZ2VzRmxhZyK1AQoL",
            "VGFibGVTdGF0dXMSLQoJVGltZXN0YW1wGAEgASgLMhouZ29vZ2xlLnByb3Rv",
            "YnVmLlRpbWVzdGFtcBIOCgZSb29tSWQYAiABKA0SNAoPVGFibGVEaW1lbnNp",
            "b25zGAMgASgLMhsuYWJzcHJvdG8uY29tbW9uLkFic1ZlY3RvcjISMQoLVGFi",
            "bGVDZW50ZXIYBCABKAsyHC5hYnNwcm90by5jb21tb24uQWJzTG9jYXRpb24i",
            "fgoUUm9vbVByaXZpbGVnZXNTdGF0dXMSLQoJVGltZXN0YW1wGAEgASgLMhou",
            "Z29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcBI3CgpQcml2aWxlZ2VzGAIgASgL",
            "MiMuYWJzcHJvdG8uY29tbW9uLlJvb21Qcml2aWxlZ2VzRmxhZyKOAQoUVXNl",
            "clByaXZpbGVnZXNTdGF0dXMSLQoJVGltZXN0YW1wGAEgASgLMhouZ29vZ2xl",
            "LnByb3RvYnVmLlRpbWVzdGFtcBIOCgZVc2VySWQYAiABKA0SNwoKUHJpdmls",
            "ZWdlcxgDIAEoCzIjLmFic3Byb3RvLmNvbW1vbi5Vc2VyUHJpdmlsZWdlc0Zs",
            "YWcizAEKDUxhdW5jaFJlcXVlc3QSDgoGVXNlcklkGAEgASgNEjAKClZpZXdl",
            "clR5cGUYAiABKA4yHC5hYnNwcm90by5jb21tb24uU2NlbmVWaWV3ZXISNgoE",
            "QXJncxgDIAMoCzIoLmFic3Byb3RvLmNvbW1vbi5MYXVuY2hSZXF1ZXN0LkFy",
            "Z3NFbnRyeRpBCglBcmdzRW50cnkSCwoDa2V5GAEgASgJEiMKBXZhbHVlGAIg",
            "ASgLMhQuZ29vZ2xlLnByb3RvYnVmLkFueToCOAEiUwoPU2h1dGRvd25SZXF1",
            "ZXN0Eg4KBlVzZXJJZBgBIAEoDRIwCgpWaWV3ZXJUeXBlGAIgASgOMhwuYWJz",
            "cHJvdG8uY29tbW9uLlNjZW5lVmlld2VyIiQKEExvYWRTY2VuZVJlcXVlc3QS",
            "EAoIU2F2ZU5hbWUYASABKAkiJAoQU2F2ZVNjZW5lUmVxdWVzdBIQCghTYXZl",
            "TmFtZRgBIAEoCSImChJEZWxldGVTY2VuZVJlcXVlc3QSEAoIU2F2ZU5hbWUY",
            "ASABKAkiJwoVRGlzY29ubmVjdFVzZXJSZXF1ZXN0Eg4KBlVzZXJJZBgBIAEo",
            "DSIjChFVc2VyU3RhdHVzUmVxdWVzdBIOCgZVc2VySWQYASABKA0iOwoUVXNl",
            "clNwZWN0YXRvclJlcXVlc3QSDgoGVXNlcklkGAEgASgNEhMKC0lzU3BlY3Rh",
            "dG9yGAIgASgIIikKFUNoYW5nZVJvb21OYW1lUmVxdWVzdBIQCghSb29tTmFt",
            "ZRgBIAEoCSIzChBVc2VyTXV0ZWRSZXF1ZXN0Eg4KBlVzZXJJZBgBIAEoDRIP",
            "CgdJc011dGVkGAIgASgIIlwKF1VzZXJTdGF0dXNTdHJlYW1SZXF1ZXN0Eg4K",
            "BlVzZXJJZBgBIAEoDRIxCgxMYXVuY2hlckd1aWQYAiABKAsyGy5hYnNwcm90",
            "by5jb21tb24uTGF1bmNoZXJJZCJMChdSb29tU3RhdHVzU3RyZWFtUmVxdWVz",
            "dBIxCgxMYXVuY2hlckd1aWQYASABKAsyGy5hYnNwcm90by5jb21tb24uTGF1",
            "bmNoZXJJZCJTChhTZXRSb29tUHJpdmlsZWdlc1JlcXVlc3QSNwoKUHJpdmls",
            "ZWdlcxgBIAEoCzIjLmFic3Byb3RvLmNvbW1vbi5Sb29tUHJpdmlsZWdlc0Zs",
            "YWciYwoYU2V0VXNlclByaXZpbGVnZXNSZXF1ZXN0Eg4KBlVzZXJJZBgBIAEo",
            "DRI3CgpQcml2aWxlZ2VzGAIgASgLMiMuYWJzcHJvdG8uY29tbW9uLlVzZXJQ",
            "cml2aWxlZ2VzRmxhZyJxChJSb29tU3RhdHVzUmVzcG9uc2USMAoGcmVzdWx0",
            "GAEgASgLMiAuYWJzcHJvdG8uY29tbW9uLkdlbmVyaWNSZXNwb25zZRIpCgRk",
            "YXRhGAIgASgLMhsuYWJzcHJvdG8uY29tbW9uLlJvb21TdGF0dXMicwoTVGFi",
            "bGVTdGF0dXNSZXNwb25zZRIwCgZyZXN1bHQYASABKAsyIC5hYnNwcm90by5j",
            "b21tb24uR2VuZXJpY1Jlc3BvbnNlEioKBGRhdGEYAiABKAsyHC5hYnNwcm90",
            "by5jb21tb24uVGFibGVTdGF0dXMicQoSVXNlclN0YXR1c1Jlc3BvbnNlEjAK",
            "BnJlc3VsdBgBIAEoCzIgLmFic3Byb3RvLmNvbW1vbi5HZW5lcmljUmVzcG9u",
            "c2USKQoEZGF0YRgCIAEoCzIbLmFic3Byb3RvLmNvbW1vbi5Vc2VyU3RhdHVz",
            "InYKFlVzZXJSb29tU3RhdHVzUmVzcG9uc2USMAoGcmVzdWx0GAEgASgLMiAu",
            "YWJzcHJvdG8uY29tbW9uLkdlbmVyaWNSZXNwb25zZRIqCgVVc2VycxgCIAMo",
            "CzIbLmFic3Byb3RvLmNvbW1vbi5Vc2VyU3RhdHVzIocBChxSb29tUHJpdmls",
            "ZWdlc1N0YXR1c1Jlc3BvbnNlEjAKBnJlc3VsdBgBIAEoCzIgLmFic3Byb3Rv",
            "LmNvbW1vbi5HZW5lcmljUmVzcG9uc2USNQoGc3RhdHVzGAIgASgLMiUuYWJz",
            "cHJvdG8uY29tbW9uLlJvb21Qcml2aWxlZ2VzU3RhdHVzIocBChxVc2VyUHJp",
            "dmlsZWdlc1N0YXR1c1Jlc3BvbnNlEjAKBnJlc3VsdBgBIAEoCzIgLmFic3By",
            "b3RvLmNvbW1vbi5HZW5lcmljUmVzcG9uc2USNQoGc3RhdHVzGAIgASgLMiUu",
            "YWJzcHJvdG8uY29tbW9uLlVzZXJQcml2aWxlZ2VzU3RhdHVzQhSqAhFMYXVu",
            "Y2hlci5Qcm90b2NvbGIGcHJvdG8z"));
      // Dependencies are passed as already-built descriptors, so reading them here runs their own
      // static constructors first. Each GeneratedClrTypeInfo pairs, by position, with a message in
      // the descriptor: CLR type, parser, property names in field order, then no oneofs and no
      // nested enums. LaunchRequest alone declares one nested type, which has no CLR class of its
      // own and is given as null. Reordering this list breaks the MessageTypes[n] lookups in each
      // message class.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Launcher.Protocol.AbsCoreReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.AnyReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Launcher.Protocol.PlatformStatus), global::Launcher.Protocol.PlatformStatus.Parser, new[]{ "Type", "IP", "RSSIPercentage", "BatteryPercentage", "IsCharging", "IsRecording" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Launcher.Protocol.UserStatus), global::Launcher.Protocol.UserStatus.Parser, new[]{ "Timestamp", "UserId", "Platform", "UserName", "UserIsSpectator", "IsMuted", "Privileges" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Launcher.Protocol.RoomStatus), global::Launcher.Protocol.RoomStatus.Parser, new[]{ "Timestamp", "RoomId", "RoomName", "TimeActiveSec", "SceneName", "ConnectedUsers", "HasInternet", "HasGeoServer", "HasVideoServer", "HasFileServer", "Privileges" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Launcher.Protocol.TableStatus), global::Launcher.Protocol.TableStatus.Parser, new[]{ "Timestamp", "RoomId", "TableDimensions", "TableCenter" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Launcher.Protocol.RoomPrivilegesStatus), global::Launcher.Protocol.RoomPrivilegesStatus.Parser, new[]{ "Timestamp", "Privileges" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Launcher.Protocol.UserPrivilegesStatus), global::Launcher.Protocol.UserPrivilegesStatus.Parser, new[]{ "Timestamp", "UserId", "Privileges" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Launcher.Protocol.LaunchRequest), global::Launcher.Protocol.LaunchRequest.Parser, new[]{ "UserId", "ViewerType", "Args" }, null, null, new pbr::GeneratedClrTypeInfo[] { null, }),
            new pbr::GeneratedClrTypeInfo(typeof(global::Launcher.Protocol.ShutdownRequest), global::Launcher.Protocol.ShutdownRequest.Parser, new[]{ "UserId", "ViewerType" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Launcher.Protocol.LoadSceneRequest), global::Launcher.Protocol.LoadSceneRequest.Parser, new[]{ "SaveName" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Launcher.Protocol.SaveSceneRequest), global::Launcher.Protocol.SaveSceneRequest.Parser, new[]{ "SaveName" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Launcher.Protocol.DeleteSceneRequest), global::Launcher.Protocol.DeleteSceneRequest.Parser, new[]{ "SaveName" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Launcher.Protocol.DisconnectUserRequest), global::Launcher.Protocol.DisconnectUserRequest.Parser, new[]{ "UserId" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Launcher.Protocol.UserStatusRequest), global::Launcher.Protocol.UserStatusRequest.Parser, new[]{ "UserId" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Launcher.Protocol.UserSpectatorRequest), global::Launcher.Protocol.UserSpectatorRequest.Parser, new[]{ "UserId", "IsSpectator" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Launcher.Protocol.ChangeRoomNameRequest), global::Launcher.Protocol.ChangeRoomNameRequest.Parser, new[]{ "RoomName" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Launcher.Protocol.UserMutedRequest), global::Launcher.Protocol.UserMutedRequest.Parser, new[]{ "UserId", "IsMuted" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Launcher.Protocol.UserStatusStreamRequest), global::Launcher.Protocol.UserStatusStreamRequest.Parser, new[]{ "UserId", "LauncherGuid" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Launcher.Protocol.RoomStatusStreamRequest), global::Launcher.Protocol.RoomStatusStreamRequest.Parser, new[]{ "LauncherGuid" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Launcher.Protocol.SetRoomPrivilegesRequest), global::Launcher.Protocol.SetRoomPrivilegesRequest.Parser, new[]{ "Privileges" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Launcher.Protocol.SetUserPrivilegesRequest), global::Launcher.Protocol.SetUserPrivilegesRequest.Parser, new[]{ "UserId", "Privileges" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Launcher.Protocol.RoomStatusResponse), global::Launcher.Protocol.RoomStatusResponse.Parser, new[]{ "Result", "Data" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Launcher.Protocol.TableStatusResponse), global::Launcher.Protocol.TableStatusResponse.Parser, new[]{ "Result", "Data" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Launcher.Protocol.UserStatusResponse), global::Launcher.Protocol.UserStatusResponse.Parser, new[]{ "Result", "Data" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Launcher.Protocol.UserRoomStatusResponse), global::Launcher.Protocol.UserRoomStatusResponse.Parser, new[]{ "Result", "Users" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Launcher.Protocol.RoomPrivilegesStatusResponse), global::Launcher.Protocol.RoomPrivilegesStatusResponse.Parser, new[]{ "Result", "Status" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Launcher.Protocol.UserPrivilegesStatusResponse), global::Launcher.Protocol.UserPrivilegesStatusResponse.Parser, new[]{ "Result", "Status" }, null, null, null)
          }));
    }
    #endregion
  }
  #region Messages
  /// <summary>
  /// Status for each platform
  /// </summary>
  public sealed class PlatformStatus : pb::IMessage<PlatformStatus> {
    /// <summary>
    /// One parser instance is shared by all callers; the lambda gives each parse a fresh, empty
    /// PlatformStatus to merge input into.
    /// </summary>
    private static readonly pb::MessageParser<PlatformStatus> _parser = new pb::MessageParser<PlatformStatus>(() => new PlatformStatus());
    /// <summary>
    /// Stays null until an unknown tag is read or merged in; null stands for "no unknown fields",
    /// and every method checks for it before use.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<PlatformStatus> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 0 ties this class to the first message in the descriptor, matching its first
      // position in the type list of the static constructor.
      get { return global::Launcher.Protocol.AbsUnityRoomServiceMessagesReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      // Forwards the IMessage interface member to the static descriptor, so reflection through the
      // interface and through the type agree.
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public PlatformStatus() {
    }

    /// <summary>
    /// All six fields are value types or immutable strings, so copying them gives an independent
    /// message; the unknown fields are cloned rather than shared, so later merges into the copy
    /// leave the source alone.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public PlatformStatus(PlatformStatus other) : this() {
      type_ = other.type_;
      iP_ = other.iP_;
      rSSIPercentage_ = other.rSSIPercentage_;
      batteryPercentage_ = other.batteryPercentage_;
      isCharging_ = other.isCharging_;
      isRecording_ = other.isRecording_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public PlatformStatus Clone() {
      return new PlatformStatus(this);
    }

    /// <summary>Field number for the "Type" field.</summary>
    public const int TypeFieldNumber = 1;
    /// <summary>
    /// Ios is treated as this field's default: WriteTo, CalculateSize, GetHashCode and MergeFrom
    /// all skip it, so a Type of Ios is never put on the wire and reads back as the initial value.
    /// </summary>
    private global::Launcher.Protocol.PlatformType type_ = global::Launcher.Protocol.PlatformType.Ios;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Launcher.Protocol.PlatformType Type {
      get { return type_; }
      set {
        type_ = value;
      }
    }

    /// <summary>Field number for the "IP" field.</summary>
    public const int IPFieldNumber = 2;
    /// <summary>
    /// Starts as the empty string, the proto3 default, so IP.Length is safe to read without a null
    /// check and an empty IP is not serialized.
    /// </summary>
    private string iP_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string IP {
      get { return iP_; }
      set {
        // CheckNotNull throws ArgumentNullException for null, keeping the never-null rule that the
        // Length checks elsewhere rely on; an empty string is the way to clear the field.
        iP_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "RSSIPercentage" field.</summary>
    public const int RSSIPercentageFieldNumber = 3;
    /// <summary>
    /// Any uint is accepted; nothing here limits the value to 0–100, and zero counts as unset when
    /// serializing.
    /// </summary>
    private uint rSSIPercentage_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint RSSIPercentage {
      get { return rSSIPercentage_; }
      set {
        rSSIPercentage_ = value;
      }
    }

    /// <summary>Field number for the "BatteryPercentage" field.</summary>
    public const int BatteryPercentageFieldNumber = 4;
    private uint batteryPercentage_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint BatteryPercentage {
      get { return batteryPercentage_; }
      set {
        batteryPercentage_ = value;
      }
    }

    /// <summary>Field number for the "IsCharging" field.</summary>
    public const int IsChargingFieldNumber = 5;
    /// <summary>
    /// False is the default and is omitted on the wire, so a reader cannot tell "not sent" from
    /// "sent as false".
    /// </summary>
    private bool isCharging_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool IsCharging {
      get { return isCharging_; }
      set {
        isCharging_ = value;
      }
    }

    /// <summary>Field number for the "IsRecording" field.</summary>
    public const int IsRecordingFieldNumber = 6;
    private bool isRecording_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool IsRecording {
      get { return isRecording_; }
      set {
        isRecording_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      // The as cast turns any other type into null, which the typed overload below answers with
      // false.
      return Equals(other as PlatformStatus);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(PlatformStatus other) {
      // A null argument is never equal; the reference check next lets a message compare equal to
      // itself without walking fields.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Type != other.Type) return false;
      // String != compares by ordinal content, so two separately read IPs with the same characters
      // are equal.
      if (IP != other.IP) return false;
      if (RSSIPercentage != other.RSSIPercentage) return false;
      if (BatteryPercentage != other.BatteryPercentage) return false;
      if (IsCharging != other.IsCharging) return false;
      if (IsRecording != other.IsRecording) return false;
      // Unknown fields count toward equality, so two messages with the same known fields but
      // different unrecognized tags are not equal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Starts at 1 and XORs in only non-default fields, so equal messages always hash alike. XOR
      // can cancel, though: with only IsCharging and IsRecording true, each adds
      // true.GetHashCode() == 1, so hash = 1 ^ 1 ^ 1 = 1, the same as an all-default message.
      int hash = 1;
      if (Type != global::Launcher.Protocol.PlatformType.Ios) hash ^= Type.GetHashCode();
      if (IP.Length != 0) hash ^= IP.GetHashCode();
      if (RSSIPercentage != 0) hash ^= RSSIPercentage.GetHashCode();
      if (BatteryPercentage != 0) hash ^= BatteryPercentage.GetHashCode();
      if (IsCharging != false) hash ^= IsCharging.GetHashCode();
      if (IsRecording != false) hash ^= IsRecording.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Produces JSON text for logs and debugging through the library's diagnostic formatter, not
      // a wire encoding.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // Each raw tag is (field number << 3) | wire type: Type is 1<<3|0 = 8, IP is 2<<3|2 = 18 for
      // length-delimited, then 24, 32, 40 and 48 for the varint fields 3 to 6. Fields go out in
      // number order and defaults are skipped.
      if (Type != global::Launcher.Protocol.PlatformType.Ios) {
        output.WriteRawTag(8);
        output.WriteEnum((int) Type);
      }
      if (IP.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(IP);
      }
      if (RSSIPercentage != 0) {
        output.WriteRawTag(24);
        output.WriteUInt32(RSSIPercentage);
      }
      if (BatteryPercentage != 0) {
        output.WriteRawTag(32);
        output.WriteUInt32(BatteryPercentage);
      }
      if (IsCharging != false) {
        output.WriteRawTag(40);
        output.WriteBool(IsCharging);
      }
      if (IsRecording != false) {
        output.WriteRawTag(48);
        output.WriteBool(IsRecording);
      }
      // Unknown fields are written last, after all known fields, so data the reader did not
      // recognize is sent on unchanged.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      // Must add up exactly what WriteTo emits, because callers size buffers from it. Every tag
      // here takes one byte since field numbers stay below 16; for example RSSIPercentage 75 costs
      // 1 + 1 = 2 bytes, 200 costs 1 + 2 = 3, and an 8-character ASCII IP costs 1 + 1 + 8 = 10.
      int size = 0;
      if (Type != global::Launcher.Protocol.PlatformType.Ios) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Type);
      }
      if (IP.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(IP);
      }
      if (RSSIPercentage != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(RSSIPercentage);
      }
      if (BatteryPercentage != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(BatteryPercentage);
      }
      if (IsCharging != false) {
        // One tag byte plus one varint byte; a bool always encodes as a single byte.
        size += 1 + 1;
      }
      if (IsRecording != false) {
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(PlatformStatus other) {
      // A null source is a no-op rather than an error.
      if (other == null) {
        return;
      }
      // Only non-default source values overwrite, so a merge can never reset a field: if
      // other.IsCharging is false, this message keeps IsCharging true.
      if (other.Type != global::Launcher.Protocol.PlatformType.Ios) {
        Type = other.Type;
      }
      if (other.IP.Length != 0) {
        IP = other.IP;
      }
      if (other.RSSIPercentage != 0) {
        RSSIPercentage = other.RSSIPercentage;
      }
      if (other.BatteryPercentage != 0) {
        BatteryPercentage = other.BatteryPercentage;
      }
      if (other.IsCharging != false) {
        IsCharging = other.IsCharging;
      }
      if (other.IsRecording != false) {
        IsRecording = other.IsRecording;
      }
      // Combines both unknown-field sets rather than replacing them, keeping unrecognized data
      // from both sides.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or current limit, which ends the loop. A field
      // seen twice simply overwrites, so the last value read wins.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag not listed below, including a known field number sent with another wire
            // type, is kept as an unknown field instead of failing the parse.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            // The raw integer is cast without a range check, so a number with no named
            // PlatformType member is still stored and written back unchanged.
            Type = (global::Launcher.Protocol.PlatformType) input.ReadEnum();
            break;
          }
          case 18: {
            // Goes through the IP setter, so the not-null rule holds for parsed data too;
            // ReadString decodes the bytes as UTF-8.
            IP = input.ReadString();
            break;
          }
          case 24: {
            RSSIPercentage = input.ReadUInt32();
            break;
          }
          case 32: {
            BatteryPercentage = input.ReadUInt32();
            break;
          }
          case 40: {
            // Any non-zero varint decodes as true, so a later WriteTo always emits the value as 1.
            IsCharging = input.ReadBool();
            break;
          }
          case 48: {
            IsRecording = input.ReadBool();
            break;
          }
        }
      }
    }

  }

  #endregion

}

#endregion Designer generated code
