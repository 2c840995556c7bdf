#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Absorber.Protocol {

  /// <summary>Holder for reflection information generated from common.proto</summary>
  public static class CommonReflection {
    #region Descriptor

    /// <summary>
    /// The constructor below writes this field once, and nothing in this class writes it again. If
    /// that constructor throws, for example on malformed Base64 or a descriptor that does not match
    /// the type table, the type is left unusable. Every later access then throws
    /// TypeInitializationException rather than returning null.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Shared entry point to the descriptor. The first access from any thread triggers the static
    /// constructor, so callers never see a partly built value. Every caller gets the same instance,
    /// so it has to be treated as read-only.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      // No lazy check or lock is needed here. The runtime guarantees the static constructor has
      // finished before this getter can run, and that the constructor runs only once even under
      // concurrent first access.
      get { return descriptor; }
    }

    /// <summary>
    /// Keeps a fixed order. The serialized bytes are decoded first, then handed to
    /// FromGeneratedCode together with the dependency descriptors and the CLR type table. Reading
    /// TimestampReflection.Descriptor and AnyReflection.Descriptor as arguments runs their own
    /// initialization first, so both dependencies are complete before this file's descriptor is
    /// linked against them.
    /// </summary>
    static CommonReflection() {
      // The descriptor bytes are stored as a Base64 text split into many string literals, which
      // string.Concat joins back into one string before decoding. No chunk can be edited, trimmed
      // or reordered by hand. Any change either makes Convert.FromBase64String throw
      // FormatException or yields bytes that no longer line up with the type table passed below. A
      // schema change means replacing the whole text and the type table together.
      byte[] descriptorData = global::System.Convert.FromBase64String(
              string.Concat(
                  "Cgxjb21tb24ucHJvdG8SDm9zcHJvdG8uY29tbW9uGh9nb29nbGUvcHJvdG9i", 
                  "dWYvdGltZXN0YW1wLnByb3RvGhlnb29nbGUvcHJvdG9idWYvYW55LnByb3Rv", 
                  "IpMCCg5JZGVudGlmaWNhdGlvbhIUCgxTZXJpYWxOdW1iZXIYASABKAkSFwoP", 
                  "UHJvdG9jb2xWZXJzaW9uGAIgASgJEi4KClNlbnNvclR5cGUYAyABKA4yGi5v", 
                  "c3Byb3RvLmNvbW1vbi5TZW5zb3JUeXBlEg0KBU1vZGVsGAQgASgJEgwKBE5h", 
                  "bWUYBSABKAkSPgoITWV0YWRhdGEYBiADKAsyLC5vc3Byb3RvLmNvbW1vbi5J", 
                  "ZGVudGlmaWNhdGlvbi5NZXRhZGF0YUVudHJ5GkUKDU1ldGFkYXRhRW50cnkS", 
                  "CwoDa2V5GAEgASgJEiMKBXZhbHVlGAIgASgLMhQuZ29vZ2xlLnByb3RvYnVm", 
                  "LkFueToCOAEiwgEKDFJlbW92ZUVudGl0eRIUCgxTZXJpYWxOdW1iZXIYASAB", 
                  "KAkSFwoPUHJvdG9jb2xWZXJzaW9uGAIgASgJEjwKCE1ldGFkYXRhGAMgAygL", 
                  "Mioub3Nwcm90by5jb21tb24uUmVtb3ZlRW50aXR5Lk1ldGFkYXRhRW50cnka", 
                  "RQoNTWV0YWRhdGFFbnRyeRILCgNrZXkYASABKAkSIwoFdmFsdWUYAiABKAsy", 
                  "FC5nb29nbGUucHJvdG9idWYuQW55OgI4ASKQAQoIUG9zaXRpb24SEAoITGF0", 
                  "aXR1ZGUYASABKAESEQoJTG9uZ2l0dWRlGAIgASgBEhAKCEFsdGl0dWRlGAMg", 
                  "ASgCEhgKEFJlbGF0aXZlQWx0aXR1ZGUYBCABKAISCgoCVngYBSABKAISCgoC", 
                  "VnkYBiABKAISCgoCVnoYByABKAISDwoHSGVhZGluZxgIIAEoAiI6CghSb3Rh", 
                  "dGlvbhIKCgJReBgBIAEoAhIKCgJReRgCIAEoAhIKCgJRehgDIAEoAhIKCgJR", 
                  "dxgEIAEoAiI/Cg1Nb3VudFJvdGF0aW9uEgoKAlF4GAEgASgCEgoKAlF5GAIg", 
                  "ASgCEgoKAlF6GAMgASgCEgoKAlF3GAQgASgCIkYKBUZyYW1lEgwKBERhdGEY", 
                  "ASABKAwSLwoITWV0YWRhdGEYAiABKAsyHS5vc3Byb3RvLmNvbW1vbi5GcmFt", 
                  "ZU1ldGFkYXRhIqkBChFFbnRpdHlEYW1hZ2VTdGF0ZRJCCgtEYW1hZ2VTdGF0", 
                  "ZRgBIAEoDjItLm9zcHJvdG8uY29tbW9uLkVudGl0eURhbWFnZVN0YXRlLkRh", 
                  "bWFnZWRUeXBlIlAKC0RhbWFnZWRUeXBlEgwKCE5vRGFtYWdlEAASEAoMU2xp", 
                  "Z2h0RGFtYWdlEAESEgoOTW9kZXJhdGVEYW1hZ2UQAhINCglEZXN0cm95ZWQQ", 
                  "AyKrAQoVRW50aXR5Rm9yY2VJZGVudGlmaWVyEkgKD0ZvcmNlSWRlbnRpZmll", 
                  "chgBIAEoDjIvLm9zcHJvdG8uY29tbW9uLkVudGl0eUZvcmNlSWRlbnRpZmll", 
                  "ci5Gb3JjZVR5cGUiSAoJRm9yY2VUeXBlEhIKDkZvcmNlVHlwZU90aGVyEAAS", 
                  "DAoIRnJpZW5kbHkQARIMCghPcHBvc2luZxACEgsKB05ldHVyYWwQAyJkCg1G", 
                  "cmFtZU1ldGFkYXRhEg4KBkZvcm1hdBgBIAEoCRINCgVXaWR0aBgCIAEoBRIO", 
                  "CgZIZWlnaHQYAyABKAUSJAoFQ29kZWMYBCABKA4yFS5vc3Byb3RvLmNvbW1v", 
                  "bi5Db2RlYyKBAQoNQmF0dGVyeVN0YXR1cxIPCgdWb2x0YWdlGAEgASgCEg8K", 
                  "B0N1cnJlbnQYAiABKAISGwoTUmVtYWluaW5nUGVyY2VudGFnZRgDIAEoAhIx", 
                  "Cg1SZW1haW5pbmdUaW1lGAQgASgLMhouZ29vZ2xlLnByb3RvYnVmLlRpbWVz", 
                  "dGFtcCKiAQoMTm90aWZpY2F0aW9uEi0KCVRpbWVzdGFtcBgBIAEoCzIaLmdv", 
                  "b2dsZS5wcm90b2J1Zi5UaW1lc3RhbXASKgoIU2V2ZXJpdHkYAiABKA4yGC5v", 
                  "c3Byb3RvLmNvbW1vbi5TZXZlcml0eRIiCgRDb2RlGAMgASgOMhQub3Nwcm90", 
                  "by5jb21tb24uQ29kZRITCgtEZXNjcmlwdGlvbhgEIAEoCSJBCgtTZW5zb3JT", 
                  "dGF0ZRIkCgVTdGF0ZRgBIAEoDjIVLm9zcHJvdG8uY29tbW9uLlN0YXRlEgwK", 
                  "BE1vZGUYAiABKAkiHQoMU2FmZXR5U3RhdHVzEg0KBUFybWVkGAEgASgIIpsB", 
                  "CglNb3RvcnNScG0SEAoIQ2hhbm5lbDEYASABKAISEAoIQ2hhbm5lbDIYAiAB", 
                  "KAISEAoIQ2hhbm5lbDMYAyABKAISEAoIQ2hhbm5lbDQYBCABKAISEAoIQ2hh", 
                  "bm5lbDUYBSABKAISEAoIQ2hhbm5lbDYYBiABKAISEAoIQ2hhbm5lbDcYByAB", 
                  "KAISEAoIQ2hhbm5lbDgYCCABKAIiPQoOT3Nwcm90b1ZlcnNpb24SDQoFTWFq", 
                  "b3IYASABKAUSDQoFTWlub3IYAiABKAUSDQoFUGF0Y2gYAyABKAUiRQoMSG9t", 
                  "ZVBvc2l0aW9uEhAKCExhdGl0dWRlGAEgASgBEhEKCUxvbmdpdHVkZRgCIAEo", 
                  "ARIQCghBbHRpdHVkZRgDIAEoAiJhCgVJbWFnZRIMCgREYXRhGAEgASgMEg0K", 
                  "BVdpZHRoGAIgASgFEg4KBkhlaWdodBgDIAEoBRIrCgZGb3JtYXQYBCABKA4y", 
                  "Gy5vc3Byb3RvLmNvbW1vbi5JbWFnZUZvcm1hdCJQCglHcHNTdGF0dXMSKAoH", 
                  "Rml4VHlwZRgBIAEoDjIXLm9zcHJvdG8uY29tbW9uLkZpeFR5cGUSGQoRVmlz", 
                  "aWJsZVNhdGVsbGl0ZXMYAiABKA0iKgoTQ29tbXVuaWNhdGlvblN0YXR1cxIT", 
                  "CgtMaW5rUXVhbGl0eRgBIAEoDSLqAgoLUGxheWVyU3RhdGUSEAoISXNNb3Zp", 
                  "bmcYASABKAgSQQoOQW5pbWF0aW9uU3RhdGUYAiABKA4yKS5vc3Byb3RvLmNv", 
                  "bW1vbi5QbGF5ZXJTdGF0ZS5BbmltYXRpb25UeXBlEhUKDUFuaW1hdGlvbk5h", 
                  "bWUYAyABKAki7gEKDUFuaW1hdGlvblR5cGUSEQoNTm90QXBwbGljYWJsZRAA", 
                  "EhgKFFVwcmlnaHRTdGFuZGluZ1N0aWxsEAESEgoOVXByaWdodFdhbGtpbmcQ", 
                  "AhISCg5VcHJpZ2h0UnVubmluZxADEgwKCEtuZWVsaW5nEAQSCQoFUHJvbmUQ", 
                  "BRIMCghDcmF3bGluZxAGEgwKCFN3aW1taW5nEAcSDwoLUGFyYWNodXRpbmcQ", 
                  "CBILCgdKdW1waW5nEAkSCwoHU2l0dGluZxAKEg0KCVNxdWF0dGluZxALEg0K", 
                  "CUNyb3VjaGluZxAMEgoKBldhZGluZxANIqsBCg9TaW11bGF0aW9uU3RhdGUS", 
                  "EgoKU2NlbmFyaW9JZBgBIAEoCRI8CgRNb2RlGAIgASgOMi4ub3Nwcm90by5j", 
                  "b21tb24uU2ltdWxhdGlvblN0YXRlLlNpbXVsYXRpb25Nb2RlIkYKDlNpbXVs", 
                  "YXRpb25Nb2RlEg4KCk5vdFN0YXJ0ZWQQABILCgdSdW5uaW5nEAESCgoGUGF1", 
                  "c2VkEAISCwoHU3RvcHBlZBADIhsKCUhlYXJ0YmVhdBIOCgZTdGF0dXMYASAB", 
                  "KAgi2QEKFlZpZGVvU3RyZWFtSW5mb3JtYXRpb24SEAoIU3RyZWFtSWQYASAB", 
                  "KAUSCwoDVXJpGAIgASgJEhwKFEhvcml6b250YWxSZXNvbHV0aW9uGAMgASgF", 
                  "EhoKElZlcnRpY2FsUmVzb2x1dGlvbhgEIAEoBRIRCglGcmFtZVJhdGUYBSAB", 
                  "KAISDwoHQml0cmF0ZRgGIAEoBSJCCg1WaWRlb1Byb3RvY29sEggKBFJ0c3AQ", 
                  "ABIKCgZSdHBVZHAQARILCgdUY3BNcGVnEAISDgoKTXBlZ1RzSDI2NBADItIB", 
                  "ChFDYW1lcmFJbmZvcm1hdGlvbhITCgtDYW1lcmFNb2RlbBgBIAEoCRISCgpD", 
                  "YW1lcmFNb2RlGAIgASgJEhMKC0Rpc3BsYXlUeXBlGAMgASgJEhUKDUhvcml6", 
                  "b250YWxGb3YYBCABKAESEwoLVmVydGljYWxGb3YYBSABKAESEwoLVmlkZW9G", 
                  "b3JtYXQYBiABKAkSEgoKVmlkZW9XaWR0aBgHIAEoBRITCgtWaWRlb0hlaWdo", 
                  "dBgIIAEoBRIVCg1MYXNlckRpc3RhbmNlGAkgASgBIlYKE1ZlbG9jaXR5SW5m", 
                  "b3JtYXRpb24SFQoNVmVsb2NpdHlOb3J0aBgBIAEoARIUCgxWZWxvY2l0eUVh", 
                  "c3QYAiABKAESEgoKVmVsb2NpdHlVcBgDIAEoASI2ChhTeW1ib2xJZGVudGlm", 
                  "aWNhdGlvbkNvZGUSDAoEU2V0QRgBIAEoDRIMCgRTZXRCGAIgASgNIk4KD0dl", 
                  "bmVyaWNSZXNwb25zZRImCgZyZXN1bHQYASABKA4yFi5vc3Byb3RvLmNvbW1v", 
                  "bi5SZXN1bHQSEwoLRGVzY3JpcHRpb24YAiABKAkixCEKC1dlYXBvbkZpcmVk", 
                  "EiAKGEZpcmVDb250cm9sU29sdXRpb25SYW5nZRgBIAEoAhIYChBGaXJlTWlz", 
                  "c2lvbkluZGV4GAIgASgFEh4KFkZpcmluZ0xvY2F0aW9uTGF0aXR1ZGUYAyAB", 
                  "KAESHwoXRmlyaW5nTG9jYXRpb25Mb25naXR1ZGUYBCABKAESHgoWRmlyaW5n", 
                  "TG9jYXRpb25BbHRpdHVkZRgFIAEoAhIeChZGaXJpbmdPYmplY3RJZGVudGlm", 
                  "aWVyGAYgASgJEjoKCEZ1c2VUeXBlGAcgASgOMigub3Nwcm90by5jb21tb24u", 
                  "V2VhcG9uRmlyZWQuRnVzZVR5cGVFbnVtEh0KFUluaXRhbFZlbG9jaXR5VmVj", 
                  "dG9yWBgIIAEoAhIdChVJbml0YWxWZWxvY2l0eVZlY3RvclkYCSABKAISHQoV", 
                  "SW5pdGFsVmVsb2NpdHlWZWN0b3JaGAogASgCEiAKGE11bml0aW9uT2JqZWN0", 
                  "SWRlbnRpZmllchgLIAEoCRIUCgxNdW5pdGlvblR5cGUYDCABKAkSFQoNUXVh", 
                  "bnRpdHlGaXJlZBgNIAEoBRISCgpSYXRlT2ZGaXJlGA4gASgFEh4KFlRhcmdl", 
                  "dE9iamVjdElkZW50aWZpZXIYDyABKAkSQAoLV2FyaGVhZFR5cGUYECABKA4y", 
                  "Ky5vc3Byb3RvLmNvbW1vbi5XZWFwb25GaXJlZC5XYXJoZWFkVHlwZUVudW0i", 
                  "4xEKDEZ1c2VUeXBlRW51bRIRCg1GdXNlVHlwZU90aGVyEAASGAoUSW50ZWxs", 
                  "aWdlbnRJbmZsdWVuY2UQChIKCgZTZW5zb3IQFBIQCgxTZWxmRGVzdHJ1Y3QQ", 
                  "HhIOCgpVbHRyYVF1aWNrECgSCAoEQm9keRAyEhEKDURlZXBJbnRydXNpb24Q", 
                  "PBIRCg1NdWx0aWZ1bmN0aW9uEGQSFwoSUG9pbnREZXRvbmF0aW9uX1BEEMgB", 
                  "EhYKEUJhc2VEZXRvbmF0aW9uX0JEEKwCEgwKB0NvbnRhY3QQ6AcSGQoUQ29u", 
                  "dGFjdEluc3RhbnRJbXBhY3QQzAgSEwoOQ29udGFjdERlbGF5ZWQQsAkSFQoQ", 
                  "Q29udGFjdDEwbXNEZWxheRCxCRIVChBDb250YWN0MjBtc0RlbGF5ELIJEhUK", 
                  "EENvbnRhY3Q1MG1zRGVsYXkQtQkSFQoQQ29udGFjdDYwbXNEZWxheRC2CRIW", 
                  "ChFDb250YWN0MTAwbXNEZWxheRC6CRIWChFDb250YWN0MTI1bXNEZWxheRC8", 
                  "CRIWChFDb250YWN0MjUwbXNEZWxheRDJCRIkCh9Db250YWN0RWxlY3Ryb25p", 
                  "Y09ibGlxdWVDb250YWN0EJQKEhEKDENvbnRhY3RHcmF6ZRD4ChIRCgxDb250", 
                  "YWN0Q3J1c2gQ3AsSFwoSQ29udGFjdEh5ZHJvc3RhdGljEMAMEhYKEUNvbnRh", 
                  "Y3RNZWNoYW5pY2FsEKQNEhQKD0NvbnRhY3RDaGVtaWNhbBCIDhIZChRDb250", 
                  "YWN0UGllem9lbGVjdHJpYxDsDhIbChZDb250YWN0UG9pbnRJbml0aWF0aW5n", 
                  "EPYOEikKJENvbnRhY3RQb2ludEluaXRpYXRpbmdCYXNlRGV0b25hdGluZxCA", 
                  "DxIaChVDb250YWN0QmFzZURldG9uYXRpbmcQig8SHwoaQ29udGFjdEJhbGxp", 
                  "c3RpY0NhcEFuZEJhc2UQlA8SEAoLQ29udGFjdEJhc2UQng8SEAoLQ29udGFj", 
                  "dE5vc2UQqA8SIQocQ29udGFjdEZpdHRlZEluU3RhbmRvZmZQcm9iZRCyDxIW", 
                  "ChFDb250YWN0Tm9uQWxpZ25lZBC8DxIKCgVUaW1lZBDQDxIWChFUaW1lZFBy", 
                  "b2dyYW1tYWJsZRC0EBIRCgxUaW1lZEJ1cm5vdXQQmBESFQoQVGltZWRQeXJv", 
                  "dGVjaG5pYxD8ERIUCg9UaW1lZEVsZWN0cm9uaWMQ4BISEwoOVGltZWRCYXNl", 
                  "RGVsYXkQxBMSIwoeVGltZWRSZWluZm9yY2VkTm9zZUltcGFjdERlbGF5EKgU", 
                  "EhoKFVRpbWVkU2hvcnREZWxheUltcGFjdBCMFRITCg5UaW1lZDEwbXNEZWxh", 
                  "eRCNFRITCg5UaW1lZDIwbXNEZWxheRCOFRITCg5UaW1lZDUwbXNEZWxheRCR", 
                  "FRITCg5UaW1lZDYwbXNEZWxheRCSFRIUCg9UaW1lZDEwMG1zRGVsYXkQlhUS", 
                  "FAoPVGltZWQxMjVtc0RlbGF5EJgVEhQKD1RpbWVkMjUwbXNEZWxheRClFRIi", 
                  "Ch1UaW1lZE5vc2VNb3VudGVkVmFyaWFibGVEZWxheRDwFRIXChJUaW1lZExv", 
                  "bmdEZWxheVNpZGUQ1BYSGQoUVGltZWRTZWxlY3RhYmxlRGVsYXkQ3hYSEAoL", 
                  "VGltZWRJbXBhY3QQ6BYSEgoNVGltZWRTZXF1ZW5jZRDyFhIOCglQcm94aW1p", 
                  "dHkQuBcSGQoUUHJveGltaXR5QWN0aXZlTGFzZXIQnBgSIQocUHJveGltaXR5", 
                  "TWFnbmV0aWNNYWdwb2xhcml0eRCAGRIgChtQcm94aW1pdHlBY3RpdmVEb3Bw", 
                  "bGVyUmFkYXIQ5BkSHgoZUHJveGltaXR5UmFkaW9GcmVxdWVuY3lSRhDIGhIa", 
                  "ChVQcm94aW1pdHlQcm9ncmFtbWFibGUQrBsSJwoiUHJveGltaXR5UHJvZ3Jh", 
                  "bW1hYmxlUHJlZnJhZ21lbnRlZBCQHBIWChFQcm94aW1pdHlJbmZyYXJlZBD0", 
                  "HBIMCgdDb21tYW5kEKAfEiEKHENvbW1hbmRFbGVjdHJvbmljUmVtb3RlbHlT", 
                  "ZXQQhCASDQoIQWx0aXR1ZGUQiCcSGwoWQWx0aXR1ZGVSYWRpb0FsdGltZXRl", 
                  "chDsJxIVChBBbHRpdHVkZUFpckJ1cnN0ENAoEgoKBURlcHRoEPAuEg0KCEFj", 
                  "b3VzdGljENg2Eg0KCFByZXNzdXJlEMA+EhIKDVByZXNzdXJlRGVsYXkQyj4S", 
                  "CgoFSW5lcnQQpD8SCgoFRHVtbXkQrj8SFQoQRnVzZVR5cGVQcmFjdGljZRC4", 
                  "PxIVChBQbHVnUmVwcmVzZW50aW5nEMI/Eg0KCFRyYWluaW5nENY/EhAKC1B5", 
                  "cm90ZWNobmljEKhGEhUKEFB5cm90ZWNobmljRGVsYXkQskYSEwoORWxlY3Ry", 
                  "b09wdGljYWwQjEcSFgoRRWxlY3Ryb01lY2hhbmljYWwQlkcSGgoVRWxlY3Ry", 
                  "b01lY2hhbmljYWxOb3NlEKBHEhAKC1N0cmlrZXJsZXNzEPBHEhoKFVN0cmlr", 
                  "ZXJsZXNzTm9zZUltcGFjdBD6RxIjCh5TdHJpa2VybGVzc0NvbXByZXNzaW9u", 
                  "SWduaXRpb24QhEgSGAoTQ29tcHJlc3Npb25JZ25pdGlvbhDUSBItCihDb21w", 
                  "cmVzc2lvbklnbml0aW9uU3RyaWtlcmxlc3NOb3NlSW1wYWN0EN5IEg8KClBl", 
                  "cmN1c3Npb24QuEkSHAoXUGVyY3Vzc2lvbkluc3RhbnRhbmVvdXMQwkkSDwoK", 
                  "RWxlY3Ryb25pYxCcShIgChtFbGVjdHJvbmljSW50ZXJuYWxseU1vdW50ZWQQ", 
                  "pkoSGwoWRWxlY3Ryb25pY1JhbmdlU2V0dGluZxCwShIZChRFbGVjdHJvbmlj", 
                  "UHJvZ3JhbW1lZBC6ShIPCgpNZWNoYW5pY2FsEIBLEhMKDk1lY2hhbmljYWxO", 
                  "b3NlEIpLEhMKDk1lY2hhbmljYWxUYWlsEJRLIrMLCg9XYXJoZWFkVHlwZUVu", 
                  "dW0SFAoQV2FyaGVhZFR5cGVPdGhlchAAEh0KGUNhcmdvVmFyaWFibGVTdWJt", 
                  "dW5pdGlvbnMQChIUChBGdWVsQWlyRXhwbG9zaXZlEBQSDgoKR2xhc3NCZWFk", 
                  "cxAeEg8KC1dhcmhlYWRfMXVtEB8SDwoLV2FyaGVhZF81dW0QIBIQCgxXYXJo", 
                  "ZWFkXzEwdW0QIRISCg1IaWdoRXhwbG9zaXZlEOgHEg8KCkhFX1BsYXN0aWMQ", 
                  "zAgSEgoNSEVfSW5jZW5kaWFyeRCwCRIVChBIRV9GcmFnbWVudGF0aW9uEJQK", 
                  "EhAKC0hFX0FudGl0YW5rEPgKEhAKC0hFX0JvbWJsZXRzENwLEhQKD0hFX1No", 
                  "YXBlZENoYXJnZRDADBIVChBIRV9Db250aW51b3VzUm9kEMoMEhQKD0hFX1R1", 
                  "bmdzdGVuQmFsbBDPDBIaChVIRV9CbGFzdEZyYWdtZW50YXRpb24Q1AwSHAoX", 
                  "SEVfU3RlZXJhYmxlRGFydHN3aXRoSEUQ2QwSDQoISEVfRGFydHMQ3gwSEgoN", 
                  "SEVfRmxlY2hldHRlcxDjDBIdChhIRV9EaXJlY3RlZEZyYWdtZW50YXRpb24Q", 
                  "6AwSGQoUSEVfU2VtaUFybW9yUGllcmNpbmcQ7QwSIQocSEVfU2hhcGVkQ2hh", 
                  "cmdlRnJhZ21lbnRhdGlvbhDyDBImCiFIRV9TZW1pQXJtb3JQaWVyY2luZ0Zy", 
                  "YWdtZW50YXRpb24Q9wwSFAoPSEVfSG9sbG93Q2hhcmdlEPwMEhoKFUhFX0Rv", 
                  "dWJsZUhvbGxvd0NoYXJnZRCBDRIWChFIRV9HZW5lcmFsUHVycG9zZRCGDRIX", 
                  "ChJIRV9CbGFzdFBlbmV0cmF0b3IQiw0SFQoQSEVfUm9kUGVuZXRyYXRvchCQ", 
                  "DRIVChBIRV9BbnRpcGVyc29ubmVsEJUNEgoKBVNtb2tlENAPEhEKDElsbHVt", 
                  "aW5hdGlvbhC4FxIYChNXYXJoZWFkVHlwZVByYWN0aWNlEKAfEgwKB0tpbmV0", 
                  "aWMQiCcSCgoFTWluZXMQ8C4SDAoHTnVjbGVhchDYNhIPCgpOdWNsZWFySU1U", 
                  "EOI2EhQKD0NoZW1pY2FsR2VuZXJhbBDAPhIZChRDaGVtaWNhbEJsaXN0ZXJB", 
                  "Z2VudBCkPxIPCgpIRF9NdXN0YXJkEK4/EhgKE1RoaWNrZW5lZEhEX011c3Rh", 
                  "cmQQsz8SFAoPRHVzdHlIRF9NdXN0YXJkELg/EhcKEkNoZW1pY2FsQmxvb2RB", 
                  "Z2VudBCIQBILCgZBQ19IQ04QkkASDAoHQ0tfQ05DSRCXQBIQCgtDR19QaG9z", 
                  "Z2VuZRCcQBIXChJDaGVtaWNhbE5lcnZlQWdlbnQQ7EASBwoCVlgQ9kASEAoL", 
                  "VGhpY2tlbmVkVlgQ+0ASDAoHRHVzdHlWWBCAQRINCghHQV9UYWJ1bhCFQRIW", 
                  "ChFUaGlja2VuZWRHQV9UYWJ1bhCKQRISCg1EdXN0eUdBX1RhYnVuEI9BEg0K", 
                  "CEdCX1NhcmluEJRBEhYKEVRoaWNrZW5lZEdCX1NhcmluEJlBEhIKDUR1c3R5", 
                  "R0JfU2FyaW4QnkESDQoIR0RfU29tYW4Qo0ESFgoRVGhpY2tlbmVkR0RfU29t", 
                  "YW4QqEESEgoNRHVzdHlHRF9Tb21hbhCtQRIHCgJHRhCyQRIQCgtUaGlja2Vu", 
                  "ZWRHRhC3QRIMCgdEdXN0eUdGELxBEg8KCkJpb2xvZ2ljYWwQqEYSFAoPQmlv", 
                  "bG9naWNhbFZpcnVzEIxHEhcKEkJpb2xvZ2ljYWxCYWN0ZXJpYRDwRxIZChRC", 
                  "aW9sb2dpY2FsUmlja2V0dHNpYRDUSBIwCitCaW9sb2dpY2FsR2VuZXRpY2Fs", 
                  "bHlNb2RpZmllZE1pY3JvT3JnYW5pc21zELhJEhQKD0Jpb2xvZ2ljYWxUb3hp", 
                  "bhCcSiLtAQoSTXVuaXRpb25EZXRvbmF0aW9uEh4KFkZpcmluZ0xvY2F0aW9u", 
                  "TGF0aXR1ZGUYASABKAESHwoXRmlyaW5nTG9jYXRpb25Mb25naXR1ZGUYAiAB", 
                  "KAESHgoWRmlyaW5nTG9jYXRpb25BbHRpdHVkZRgDIAEoAhIeChZGaXJpbmdP", 
                  "YmplY3RJZGVudGlmaWVyGAQgASgJEiAKGE11bml0aW9uT2JqZWN0SWRlbnRp", 
                  "ZmllchgFIAEoCRIUCgxNdW5pdGlvbk5hbWUYBiABKAkSHgoWVGFyZ2V0T2Jq", 
                  "ZWN0SWRlbnRpZmllchgHIAEoCSKOAQoTR29Ub0xvY2F0aW9uUmVxdWVzdBIQ", 
                  "CghEZXZpY2VJZBgBIAEoCRIQCghMYXRpdHVkZRgCIAEoARIRCglMb25naXR1", 
                  "ZGUYAyABKAESEAoIQWx0aXR1ZGUYBCABKAISLgoFRnJhbWUYBSABKA4yHy5v", 
                  "c3Byb3RvLmNvbW1vbi5Db29yZGluYXRlRnJhbWUiWQoVR2ltYmFsUm90YXRp", 
                  "b25SZXF1ZXN0EhAKCERldmljZUlkGAEgASgJEgoKAlF4GAIgASgCEgoKAlF5", 
                  "GAMgASgCEgoKAlF6GAQgASgCEgoKAlF3GAUgASgCIl4KE1NldEdpbWJhbFJP", 
                  "SVJlcXVlc3QSEAoIRGV2aWNlSWQYASABKAkSEAoITGF0aXR1ZGUYAiABKAES", 
                  "EQoJTG9uZ2l0dWRlGAMgASgBEhAKCEFsdGl0dWRlGAQgASgCIjwKDlRha2Vv", 
                  "ZmZSZXF1ZXN0EhAKCERldmljZUlkGAEgASgJEhgKEFJlbGF0aXZlQWx0aXR1", 
                  "ZGUYAiABKAIicgoLTGFuZFJlcXVlc3QSEAoIRGV2aWNlSWQYASABKAkSEAoI", 
                  "TGF0aXR1ZGUYAiABKAESEQoJTG9uZ2l0dWRlGAMgASgBEhAKCEFsdGl0dWRl", 
                  "GAQgASgCEhoKElVzZUN1cnJlbnRMb2NhdGlvbhgFIAEoCCIfCgtIb2xkUmVx", 
                  "dWVzdBIQCghEZXZpY2VJZBgBIAEoCSIeCgpSdGxSZXF1ZXN0EhAKCERldmlj", 
                  "ZUlkGAEgASgJIjgKElNldE5pY2tuYW1lUmVxdWVzdBIQCghEZXZpY2VJZBgB", 
                  "IAEoCRIQCghOaWNrbmFtZRgCIAEoCSJKChdFbmdhZ2VBY3RpdmF0aW9uUmVx", 
                  "dWVzdBIQCghEZXZpY2VJZBgBIAEoCRIdChVGaW5hbEF0dGFja1Blcm1pc3Np", 
                  "b24YAiABKAgiSgoWVHJhY2tBY3RpdmF0aW9uUmVxdWVzdBIQCghEZXZpY2VJ", 
                  "ZBgBIAEoCRIOCgZQaXhlbFgYAiABKA0SDgoGUGl4ZWxZGAMgASgNIikKE1Bs", 
                  "YXlTY2VuYXJpb1JlcXVlc3QSEgoKU2NlbmFyaW9JZBgBIAEoCSIqChRQYXVz", 
                  "ZVNjZW5hcmlvUmVxdWVzdBISCgpTY2VuYXJpb0lkGAEgASgJIikKE1N0b3BT", 
                  "Y2VuYXJpb1JlcXVlc3QSEgoKU2NlbmFyaW9JZBgBIAEoCSIsChZSZXN0YXJ0", 
                  "U2NlbmFyaW9SZXF1ZXN0EhIKClNjZW5hcmlvSWQYASABKAkilwEKElNwYXdu", 
                  "T2JqZWN0UmVxdWVzdBISCgpTY2VuYXJpb0lkGAEgASgJEhAKCEVudGl0eUlk", 
                  "GAIgASgJEhMKC09iamVjdE1vZGVsGAMgASgJEhAKCExhdGl0dWRlGAQgASgB", 
                  "EhEKCUxvbmdpdHVkZRgFIAEoARIQCghBbHRpdHVkZRgGIAEoAhIPCgdIZWFk", 
                  "aW5nGAcgASgCIo8CChZBcnRpbGxlcnlTdHJpa2VSZXF1ZXN0EhIKClN0cmlr", 
                  "ZVR5cGUYASABKAkSEAoITGF0aXR1ZGUYAiABKAESEQoJTG9uZ2l0dWRlGAMg", 
                  "ASgBEhAKCEFsdGl0dWRlGAQgASgCEg4KBlJhZGl1cxgFIAEoDRIOCgZSb3Vu", 
                  "ZHMYBiABKA0SDAoER3VucxgHIAEoDRITCgtSb3VuZHNEZWxheRgIIAEoDRIO", 
                  "CgZSZWxvYWQYCSABKA0SEgoKU3RhcnREZWxheRgKIAEoDRIRCglQbGFuZVR5", 
                  "cGUYCyABKAkSFgoOUGxhbmVEaXJlY3Rpb24YDCABKA0SGAoQQ29uZGl0aW9u", 
                  "Q29tbWFuZBgNIAEoCSKQAgoYU3Bhd25NdWx0aU9iamVjdHNSZXF1ZXN0EhIK", 
                  "ClNjZW5hcmlvSWQYASABKAkSLgoKU2Vuc29yVHlwZRgCIAEoDjIaLm9zcHJv", 
                  "dG8uY29tbW9uLlNlbnNvclR5cGUSDQoFQ291bnQYAyABKAUSHgoWRGlzdGFu", 
                  "Y2VCZXR3ZWVuT2JqZWN0cxgEIAEoAhJJCg1Gb3JtYXRpb25UeXBlGAUgASgO", 
                  "MjIub3Nwcm90by5jb21tb24uU3Bhd25NdWx0aU9iamVjdHNSZXF1ZXN0LkZv", 
                  "cm1hdGlvbiI2CglGb3JtYXRpb24SCgoGQ2lyY2xlEAASBwoDQm94EAESCgoG", 
                  "U3BoZXJlEAISCAoEQ3ViZRADIqsBChFNb3ZlT2JqZWN0UmVxdWVzdBISCgpT", 
                  "Y2VuYXJpb0lkGAEgASgJEhAKCEVudGl0eUlkGAIgASgJEhAKCExhdGl0dWRl", 
                  "GAMgASgBEhEKCUxvbmdpdHVkZRgEIAEoARIQCghBbHRpdHVkZRgFIAEoAhIM", 
                  "CgRSb2xsGAYgASgCEg0KBVBpdGNoGAcgASgCEgsKA1lhdxgIIAEoAhIPCgdI", 
                  "ZWFkaW5nGAkgASgCIjwKFERlc3Bhd25PYmplY3RSZXF1ZXN0EhIKClNjZW5h", 
                  "cmlvSWQYASABKAkSEAoIRW50aXR5SWQYAiABKAkiJAoQUGxheVZpZGVvUmVx", 
                  "dWVzdBIQCghDYW1lcmFJZBgBIAEoCSIkChBTdG9wVmlkZW9SZXF1ZXN0EhAK", 
                  "CENhbWVyYUlkGAEgASgJIk4KEVB0ekNvbnRyb2xSZXF1ZXN0EhAKCENhbWVy", 
                  "YUlkGAEgASgJEgsKA1BhbhgCIAEoAhIMCgRUaWx0GAMgASgCEgwKBFpvb20Y", 
                  "BCABKAIiEAoOSXNBbGl2ZVJlcXVlc3Qq7gUKCU1lc3NhZ2VJZBIZChVPc3By", 
                  "b3RvSWRlbnRpZmljYXRpb24QABITCg9Pc3Byb3RvUG9zaXRpb24QARITCg9P", 
                  "c3Byb3RvUm90YXRpb24QAhIYChRPc3Byb3RvTW91bnRSb3RhdGlvbhADEhAK", 
                  "DE9zcHJvdG9GcmFtZRAEEhgKFE9zcHJvdG9CYXR0ZXJ5U3RhdHVzEAUSFwoT", 
                  "T3Nwcm90b05vdGlmaWNhdGlvbhAGEhYKEk9zcHJvdG9TZW5zb3JTdGF0ZRAH", 
                  "EhcKE09zcHJvdG9TYWZldHlTdGF0dXMQCBIUChBPc3Byb3RvTW90b3JzUnBt", 
                  "EAkSGQoVT3Nwcm90b09zcHJvdG9WZXJzaW9uEAoSFwoTT3Nwcm90b0hvbWVQ", 
                  "b3NpdGlvbhALEhAKDE9zcHJvdG9JbWFnZRAMEhQKEE9zcHJvdG9HcHNTdGF0", 
                  "dXMQDRIaChZPc3Byb3RvR2VuZXJpY1Jlc3BvbnNlEA4SHgoaT3Nwcm90b0Nv", 
                  "bW11bmljYXRpb25TdGF0dXMQDxIWChJPc3Byb3RvUGxheWVyU3RhdGUQEBIa", 
                  "ChZPc3Byb3RvU2ltdWxhdGlvblN0YXRlEBESFAoQT3Nwcm90b0hlYXJ0YmVh", 
                  "dBASEiEKHU9zcHJvdG9WaWRlb1N0cmVhbUluZm9ybWF0aW9uEBMSFwoTT3Nw", 
                  "cm90b1JlbW92ZUVudGl0eRAUEhYKEk9zcHJvdG9XZWFwb25GaXJlZBAVEhwK", 
                  "GE9zcHJvdG9FbnRpdHlEYW1hZ2VTdGF0ZRAWEiAKHE9zcHJvdG9FbnRpdHlG", 
                  "b3JjZUlkZW50aWZpZXIQFxIdChlPc3Byb3RvTXVuaXRpb25EZXRvbmF0aW9u", 
                  "EBgSHAoYT3Nwcm90b0NhbWVyYUluZm9ybWF0aW9uEBkSHgoaT3Nwcm90b1Zl", 
                  "bG9jaXR5SW5mb3JtYXRpb24QGhIjCh9Pc3Byb3RvU3ltYm9sSWRlbnRpZmlj", 
                  "YXRpb25Db2RlEBsqlAMKDVJlcXVlc3RSb3V0ZXMSCwoHVGFrZW9mZhAAEggK", 
                  "BExhbmQQARIICgRIb2xkEAISBwoDUlRMEAMSEAoMR29Ub0xvY2F0aW9uEAQS", 
                  "EgoOR2ltYmFsUm90YXRpb24QBRIQCgxTZXRHaW1iYWxST0kQBhIPCgtTZXRO", 
                  "aWNrbmFtZRAHEhQKEEVuZ2FnZUFjdGl2YXRpb24QCBITCg9UcmFja0FjdGl2", 
                  "YXRpb24QCRIQCgxQbGF5U2NlbmFyaW8QChIRCg1QYXVzZVNjZW5hcmlvEAsS", 
                  "EAoMU3RvcFNjZW5hcmlvEAwSEwoPUmVzdGFydFNjZW5hcmlvEA0SDwoLU3Bh", 
                  "d25PYmplY3QQDhIVChFTcGF3bk11bHRpT2JqZWN0cxAPEg4KCk1vdmVPYmpl", 
                  "Y3QQEBIRCg1EZXNwYXduT2JqZWN0EBESDQoJUGxheVZpZGVvEBISDQoJU3Rv", 
                  "cFZpZGVvEBMSDgoKUHR6Q29udHJvbBAUEgsKB0lzQWxpdmUQFRITCg9BcnRp", 
                  "bGxlcnlTdHJpa2UQFiptCg9Db29yZGluYXRlRnJhbWUSDAoIUmVsYXRpdmUQ", 
                  "ABINCglHbG9iYWxNU0wQARIRCg1HbG9iYWxUZXJyYWluEAISCQoFTG9jYWwQ", 
                  "AxIPCgtMb2NhbE9mZnNldBAEEg4KCkJvZHlPZmZzZXQQBSo4CgVDb2RlYxII", 
                  "CgRIMjY0EAASCAoEaDI2NRABEgkKBU1KUEVHEAISBwoDVlA4EAMSBwoDVlA5", 
                  "EAQqTAoIU2V2ZXJpdHkSCQoFRGVidWcQABIPCgtJbmZvcmFtdGlvbhABEgsK", 
                  "B1dhcm5pbmcQAhIJCgVFcnJvchADEgwKCENyaXRpY2FsEAQqlQEKBENvZGUS", 
                  "EAoMTm9Db25uZWN0aW9uEAASFAoQQmFkQWNjZWxlcm9tZXRlchABEg0KCUdw", 
                  "c0dsaXRjaBACEioKJk5vSG9yaXpvbnRhbFJlbGF0aXZlUG9zaXRpb25Fc3Rp", 
                  "bWF0aW9uEAMSKgomTm9Ib3Jpem9udGFsQWJzb2x1dGVQb3NpdGlvbkVzdGlt", 
                  "YXRpb24QBCo8CgVTdGF0ZRILCgdVbmtub3duEAASCwoHU3RhbmRieRABEgoK", 
                  "BkFjdGl2ZRACEg0KCUVtZXJnZW5jeRADKiwKC0ltYWdlRm9ybWF0EgoKBkJp", 
                  "dG1hcBAAEggKBEpwZWcQARIHCgNQbmcQAiooCgZSZXN1bHQSBwoDQUNLEAAS", 
                  "CAoETkFDSxABEgsKB1RJTUVPVVQQAipgCgpTZW5zb3JUeXBlEgkKBU90aGVy", 
                  "EAASDQoJUXVhZHJvdG9yEAESCQoFUGxhbmUQAhIJCgVSb3ZlchADEgkKBVBo", 
                  "b25lEAQSDAoISHVtYW5vaWQQBRIJCgVJUENhbRAGKlsKB0ZpeFR5cGUSCQoF", 
                  "Tm9HUFMQABIJCgVOb0ZpeBABEgkKBUZpeDJEEAISCQoFRml4M0QQAxIICgRE", 
                  "R1BTEAQSDAoIUnRrRmxvYXQQBRIMCghSdGtGaXhlZBAGMrAECgxEcm9uZVNl", 
                  "cnZpY2USSgoHVGFrZW9mZhIeLm9zcHJvdG8uY29tbW9uLlRha2VvZmZSZXF1", 
                  "ZXN0Gh8ub3Nwcm90by5jb21tb24uR2VuZXJpY1Jlc3BvbnNlEkQKBExhbmQS", 
                  "Gy5vc3Byb3RvLmNvbW1vbi5MYW5kUmVxdWVzdBofLm9zcHJvdG8uY29tbW9u", 
                  "LkdlbmVyaWNSZXNwb25zZRJECgRIb2xkEhsub3Nwcm90by5jb21tb24uSG9s", 
                  "ZFJlcXVlc3QaHy5vc3Byb3RvLmNvbW1vbi5HZW5lcmljUmVzcG9uc2USQgoD", 
                  "UnRsEhoub3Nwcm90by5jb21tb24uUnRsUmVxdWVzdBofLm9zcHJvdG8uY29t", 
                  "bW9uLkdlbmVyaWNSZXNwb25zZRJUCgxHb1RvTG9jYXRpb24SIy5vc3Byb3Rv", 
                  "LmNvbW1vbi5Hb1RvTG9jYXRpb25SZXF1ZXN0Gh8ub3Nwcm90by5jb21tb24u", 
                  "R2VuZXJpY1Jlc3BvbnNlElgKDkdpbWJhbFJvdGF0aW9uEiUub3Nwcm90by5j", 
                  "b21tb24uR2ltYmFsUm90YXRpb25SZXF1ZXN0Gh8ub3Nwcm90by5jb21tb24u", 
                  "R2VuZXJpY1Jlc3BvbnNlElQKDFNldEdpbWJhbFJPSRIjLm9zcHJvdG8uY29t", 
                  "bW9uLlNldEdpbWJhbFJPSVJlcXVlc3QaHy5vc3Byb3RvLmNvbW1vbi5HZW5l", 
                  "cmljUmVzcG9uc2UyZQoPSWRlbnRpdHlTZXJ2aWNlElIKC1NldE5pY2tuYW1l", 
                  "EiIub3Nwcm90by5jb21tb24uU2V0Tmlja25hbWVSZXF1ZXN0Gh8ub3Nwcm90", 
                  "by5jb21tb24uR2VuZXJpY1Jlc3BvbnNlMsgBCgxSb3RlbVNlcnZpY2USXAoQ", 
                  "RW5nYWdlQWN0aXZhdGlvbhInLm9zcHJvdG8uY29tbW9uLkVuZ2FnZUFjdGl2", 
                  "YXRpb25SZXF1ZXN0Gh8ub3Nwcm90by5jb21tb24uR2VuZXJpY1Jlc3BvbnNl", 
                  "EloKD1RyYWNrQWN0aXZhdGlvbhImLm9zcHJvdG8uY29tbW9uLlRyYWNrQWN0", 
                  "aXZhdGlvblJlcXVlc3QaHy5vc3Byb3RvLmNvbW1vbi5HZW5lcmljUmVzcG9u", 
                  "c2Uy+QYKEVNpbXVsYXRpb25TZXJ2aWNlElQKDFBsYXlTY2VuYXJpbxIjLm9z", 
                  "cHJvdG8uY29tbW9uLlBsYXlTY2VuYXJpb1JlcXVlc3QaHy5vc3Byb3RvLmNv", 
                  "bW1vbi5HZW5lcmljUmVzcG9uc2USVgoNUGF1c2VTY2VuYXJpbxIkLm9zcHJv", 
                  "dG8uY29tbW9uLlBhdXNlU2NlbmFyaW9SZXF1ZXN0Gh8ub3Nwcm90by5jb21t", 
                  "b24uR2VuZXJpY1Jlc3BvbnNlElQKDFN0b3BTY2VuYXJpbxIjLm9zcHJvdG8u", 
                  "Y29tbW9uLlN0b3BTY2VuYXJpb1JlcXVlc3QaHy5vc3Byb3RvLmNvbW1vbi5H", 
                  "ZW5lcmljUmVzcG9uc2USWgoPUmVzdGFydFNjZW5hcmlvEiYub3Nwcm90by5j", 
                  "b21tb24uUmVzdGFydFNjZW5hcmlvUmVxdWVzdBofLm9zcHJvdG8uY29tbW9u", 
                  "LkdlbmVyaWNSZXNwb25zZRJSCgtTcGF3bk9iamVjdBIiLm9zcHJvdG8uY29t", 
                  "bW9uLlNwYXduT2JqZWN0UmVxdWVzdBofLm9zcHJvdG8uY29tbW9uLkdlbmVy", 
                  "aWNSZXNwb25zZRJeChFTcGF3bk11bHRpT2JqZWN0cxIoLm9zcHJvdG8uY29t", 
                  "bW9uLlNwYXduTXVsdGlPYmplY3RzUmVxdWVzdBofLm9zcHJvdG8uY29tbW9u", 
                  "LkdlbmVyaWNSZXNwb25zZRJQCgpNb3ZlT2JqZWN0EiEub3Nwcm90by5jb21t", 
                  "b24uTW92ZU9iamVjdFJlcXVlc3QaHy5vc3Byb3RvLmNvbW1vbi5HZW5lcmlj", 
                  "UmVzcG9uc2USVgoNRGVzcGF3bk9iamVjdBIkLm9zcHJvdG8uY29tbW9uLkRl", 
                  "c3Bhd25PYmplY3RSZXF1ZXN0Gh8ub3Nwcm90by5jb21tb24uR2VuZXJpY1Jl", 
                  "c3BvbnNlEkoKB0lzQWxpdmUSHi5vc3Byb3RvLmNvbW1vbi5Jc0FsaXZlUmVx", 
                  "dWVzdBofLm9zcHJvdG8uY29tbW9uLkdlbmVyaWNSZXNwb25zZRJaCg9BcnRp", 
                  "bGxlcnlTdHJpa2USJi5vc3Byb3RvLmNvbW1vbi5BcnRpbGxlcnlTdHJpa2VS", 
                  "ZXF1ZXN0Gh8ub3Nwcm90by5jb21tb24uR2VuZXJpY1Jlc3BvbnNlMoECCg1D", 
                  "YW1lcmFTZXJ2aWNlEk4KCVBsYXlWaWRlbxIgLm9zcHJvdG8uY29tbW9uLlBs", 
                  "YXlWaWRlb1JlcXVlc3QaHy5vc3Byb3RvLmNvbW1vbi5HZW5lcmljUmVzcG9u", 
                  "c2USTgoJU3RvcFZpZGVvEiAub3Nwcm90by5jb21tb24uU3RvcFZpZGVvUmVx", 
                  "dWVzdBofLm9zcHJvdG8uY29tbW9uLkdlbmVyaWNSZXNwb25zZRJQCgpDb250", 
                  "cm9sUFRaEiEub3Nwcm90by5jb21tb24uUHR6Q29udHJvbFJlcXVlc3QaHy5v", 
                  "c3Byb3RvLmNvbW1vbi5HZW5lcmljUmVzcG9uc2VCFKoCEUFic29yYmVyLlBy", 
                  "b3RvY29sYgZwcm90bzM="));
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.AnyReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Absorber.Protocol.MessageId), typeof(global::Absorber.Protocol.RequestRoutes), typeof(global::Absorber.Protocol.CoordinateFrame), typeof(global::Absorber.Protocol.Codec), typeof(global::Absorber.Protocol.Severity), typeof(global::Absorber.Protocol.Code), typeof(global::Absorber.Protocol.State), typeof(global::Absorber.Protocol.ImageFormat), typeof(global::Absorber.Protocol.Result), typeof(global::Absorber.Protocol.SensorType), typeof(global::Absorber.Protocol.FixType)}, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.Identification), global::Absorber.Protocol.Identification.Parser, new[]{ "SerialNumber", "ProtocolVersion", "SensorType", "Model", "Name", "Metadata" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { null, })
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.RemoveEntity), global::Absorber.Protocol.RemoveEntity.Parser, new[]{ "SerialNumber", "ProtocolVersion", "Metadata" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { null, })
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.Position), global::Absorber.Protocol.Position.Parser, new[]{ "Latitude", "Longitude", "Altitude", "RelativeAltitude", "Vx", "Vy", "Vz", "Heading" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.Rotation), global::Absorber.Protocol.Rotation.Parser, new[]{ "Qx", "Qy", "Qz", "Qw" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.MountRotation), global::Absorber.Protocol.MountRotation.Parser, new[]{ "Qx", "Qy", "Qz", "Qw" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.Frame), global::Absorber.Protocol.Frame.Parser, new[]{ "Data", "Metadata" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.EntityDamageState), global::Absorber.Protocol.EntityDamageState.Parser, new[]{ "DamageState" }, null, new[]{ typeof(global::Absorber.Protocol.EntityDamageState.Types.DamagedType) }, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.EntityForceIdentifier), global::Absorber.Protocol.EntityForceIdentifier.Parser, new[]{ "ForceIdentifier" }, null, new[]{ typeof(global::Absorber.Protocol.EntityForceIdentifier.Types.ForceType) }, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.FrameMetadata), global::Absorber.Protocol.FrameMetadata.Parser, new[]{ "Format", "Width", "Height", "Codec" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.BatteryStatus), global::Absorber.Protocol.BatteryStatus.Parser, new[]{ "Voltage", "Current", "RemainingPercentage", "RemainingTime" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.Notification), global::Absorber.Protocol.Notification.Parser, new[]{ "Timestamp", "Severity", "Code", "Description" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.SensorState), global::Absorber.Protocol.SensorState.Parser, new[]{ "State", "Mode" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.SafetyStatus), global::Absorber.Protocol.SafetyStatus.Parser, new[]{ "Armed" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.MotorsRpm), global::Absorber.Protocol.MotorsRpm.Parser, new[]{ "Channel1", "Channel2", "Channel3", "Channel4", "Channel5", "Channel6", "Channel7", "Channel8" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.OsprotoVersion), global::Absorber.Protocol.OsprotoVersion.Parser, new[]{ "Major", "Minor", "Patch" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.HomePosition), global::Absorber.Protocol.HomePosition.Parser, new[]{ "Latitude", "Longitude", "Altitude" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.Image), global::Absorber.Protocol.Image.Parser, new[]{ "Data", "Width", "Height", "Format" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.GpsStatus), global::Absorber.Protocol.GpsStatus.Parser, new[]{ "FixType", "VisibleSatellites" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.CommunicationStatus), global::Absorber.Protocol.CommunicationStatus.Parser, new[]{ "LinkQuality" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.PlayerState), global::Absorber.Protocol.PlayerState.Parser, new[]{ "IsMoving", "AnimationState", "AnimationName" }, null, new[]{ typeof(global::Absorber.Protocol.PlayerState.Types.AnimationType) }, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.SimulationState), global::Absorber.Protocol.SimulationState.Parser, new[]{ "ScenarioId", "Mode" }, null, new[]{ typeof(global::Absorber.Protocol.SimulationState.Types.SimulationMode) }, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.Heartbeat), global::Absorber.Protocol.Heartbeat.Parser, new[]{ "Status" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.VideoStreamInformation), global::Absorber.Protocol.VideoStreamInformation.Parser, new[]{ "StreamId", "Uri", "HorizontalResolution", "VerticalResolution", "FrameRate", "Bitrate" }, null, new[]{ typeof(global::Absorber.Protocol.VideoStreamInformation.Types.VideoProtocol) }, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.CameraInformation), global::Absorber.Protocol.CameraInformation.Parser, new[]{ "CameraModel", "CameraMode", "DisplayType", "HorizontalFov", "VerticalFov", "VideoFormat", "VideoWidth", "VideoHeight", "LaserDistance" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.VelocityInformation), global::Absorber.Protocol.VelocityInformation.Parser, new[]{ "VelocityNorth", "VelocityEast", "VelocityUp" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.SymbolIdentificationCode), global::Absorber.Protocol.SymbolIdentificationCode.Parser, new[]{ "SetA", "SetB" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.GenericResponse), global::Absorber.Protocol.GenericResponse.Parser, new[]{ "Result", "Description" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.WeaponFired), global::Absorber.Protocol.WeaponFired.Parser, new[]{ "FireControlSolutionRange", "FireMissionIndex", "FiringLocationLatitude", "FiringLocationLongitude", "FiringLocationAltitude", "FiringObjectIdentifier", "FuseType", "InitalVelocityVectorX", "InitalVelocityVectorY", "InitalVelocityVectorZ", "MunitionObjectIdentifier", "MunitionType", "QuantityFired", "RateOfFire", "TargetObjectIdentifier", "WarheadType" }, null, new[]{ typeof(global::Absorber.Protocol.WeaponFired.Types.FuseTypeEnum), typeof(global::Absorber.Protocol.WeaponFired.Types.WarheadTypeEnum) }, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.MunitionDetonation), global::Absorber.Protocol.MunitionDetonation.Parser, new[]{ "FiringLocationLatitude", "FiringLocationLongitude", "FiringLocationAltitude", "FiringObjectIdentifier", "MunitionObjectIdentifier", "MunitionName", "TargetObjectIdentifier" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.GoToLocationRequest), global::Absorber.Protocol.GoToLocationRequest.Parser, new[]{ "DeviceId", "Latitude", "Longitude", "Altitude", "Frame" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.GimbalRotationRequest), global::Absorber.Protocol.GimbalRotationRequest.Parser, new[]{ "DeviceId", "Qx", "Qy", "Qz", "Qw" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.SetGimbalROIRequest), global::Absorber.Protocol.SetGimbalROIRequest.Parser, new[]{ "DeviceId", "Latitude", "Longitude", "Altitude" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.TakeoffRequest), global::Absorber.Protocol.TakeoffRequest.Parser, new[]{ "DeviceId", "RelativeAltitude" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.LandRequest), global::Absorber.Protocol.LandRequest.Parser, new[]{ "DeviceId", "Latitude", "Longitude", "Altitude", "UseCurrentLocation" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.HoldRequest), global::Absorber.Protocol.HoldRequest.Parser, new[]{ "DeviceId" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.RtlRequest), global::Absorber.Protocol.RtlRequest.Parser, new[]{ "DeviceId" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.SetNicknameRequest), global::Absorber.Protocol.SetNicknameRequest.Parser, new[]{ "DeviceId", "Nickname" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.EngageActivationRequest), global::Absorber.Protocol.EngageActivationRequest.Parser, new[]{ "DeviceId", "FinalAttackPermission" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.TrackActivationRequest), global::Absorber.Protocol.TrackActivationRequest.Parser, new[]{ "DeviceId", "PixelX", "PixelY" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.PlayScenarioRequest), global::Absorber.Protocol.PlayScenarioRequest.Parser, new[]{ "ScenarioId" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.PauseScenarioRequest), global::Absorber.Protocol.PauseScenarioRequest.Parser, new[]{ "ScenarioId" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.StopScenarioRequest), global::Absorber.Protocol.StopScenarioRequest.Parser, new[]{ "ScenarioId" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.RestartScenarioRequest), global::Absorber.Protocol.RestartScenarioRequest.Parser, new[]{ "ScenarioId" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.SpawnObjectRequest), global::Absorber.Protocol.SpawnObjectRequest.Parser, new[]{ "ScenarioId", "EntityId", "ObjectModel", "Latitude", "Longitude", "Altitude", "Heading" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.ArtilleryStrikeRequest), global::Absorber.Protocol.ArtilleryStrikeRequest.Parser, new[]{ "StrikeType", "Latitude", "Longitude", "Altitude", "Radius", "Rounds", "Guns", "RoundsDelay", "Reload", "StartDelay", "PlaneType", "PlaneDirection", "ConditionCommand" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.SpawnMultiObjectsRequest), global::Absorber.Protocol.SpawnMultiObjectsRequest.Parser, new[]{ "ScenarioId", "SensorType", "Count", "DistanceBetweenObjects", "FormationType" }, null, new[]{ typeof(global::Absorber.Protocol.SpawnMultiObjectsRequest.Types.Formation) }, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.MoveObjectRequest), global::Absorber.Protocol.MoveObjectRequest.Parser, new[]{ "ScenarioId", "EntityId", "Latitude", "Longitude", "Altitude", "Roll", "Pitch", "Yaw", "Heading" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.DespawnObjectRequest), global::Absorber.Protocol.DespawnObjectRequest.Parser, new[]{ "ScenarioId", "EntityId" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.PlayVideoRequest), global::Absorber.Protocol.PlayVideoRequest.Parser, new[]{ "CameraId" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.StopVideoRequest), global::Absorber.Protocol.StopVideoRequest.Parser, new[]{ "CameraId" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.PtzControlRequest), global::Absorber.Protocol.PtzControlRequest.Parser, new[]{ "CameraId", "Pan", "Tilt", "Zoom" }, null, null, null, null)
            , new pbr::GeneratedClrTypeInfo(typeof(global::Absorber.Protocol.IsAliveRequest), global::Absorber.Protocol.IsAliveRequest.Parser, null, null, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
