/*
 * Checks on a background thread whether the Windows registry lists a hardware Media Foundation
 * transform that can output H.265/HEVC video. It walks every transform key under the Media
 * Foundation registry path and keeps those whose MFTFlags DWORD has the HARDWARE flag. For those,
 * it reinterprets the binary OutputTypes value as an array of major-type and subtype GUID pairs
 * and compares each pair against two target pairs. Any exception is logged and the answer is
 * false.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Debug = UnityEngine.Debug;

using Microsoft.Win32;
using System.Linq;

/// <summary>
/// Sequential layout of two 16-byte GUIDs gives a 32-byte record, so the OutputTypes bytes can be
/// read directly as an array of these records. Equality compares both fields.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct MftRegisterTypeInfo : IEquatable<MftRegisterTypeInfo>
{
    public Guid MajorType;
    public Guid SubType;

    public bool Equals(MftRegisterTypeInfo other) =>
        MajorType == other.MajorType && SubType == other.SubType;

    public override bool Equals(object obj) => obj is MftRegisterTypeInfo other && Equals(other);

    public override int GetHashCode() => HashCode.Combine(MajorType, SubType);

    public static bool operator ==(MftRegisterTypeInfo a, MftRegisterTypeInfo b) => a.Equals(b);

    public static bool operator !=(MftRegisterTypeInfo a, MftRegisterTypeInfo b) => !a.Equals(b);
}

public static class MediaFoundation
{
    /// <summary>
    /// BitConverter uses machine byte order. On a little-endian machine the first byte becomes the
    /// low byte of the int, so the characters keep their order in memory.
    /// </summary>
    private static readonly int FourCCH265 = BitConverter.ToInt32(new byte[] { 0x48, 0x32, 0x36, 0x35 }); // 'H265'
    private static readonly int FourCCHEVC = BitConverter.ToInt32(new byte[] { 0x48, 0x45, 0x56, 0x43 }); // 'HEVC'

    /// <summary>
    /// The three media type GUIDs share the same trailing fields and differ only in the first. Two
    /// subtypes are built, so a transform registered under either code matches.
    /// </summary>
    private static Guid MfMediaTypeVideo = new Guid(
    0x73646976, 0x0000, 0x0010, 0x80, 0x00, 0x00, 0xAA, 0x00, 0x38, 0x9B, 0x71);
    private static Guid MfMediaTypeH265 = new Guid(
        FourCCH265, 0x0000, 0x0010, 0x80, 0x00, 0x00, 0xAA, 0x00, 0x38, 0x9B, 0x71);
    private static Guid MfMediaTypeHEVC = new Guid(
        FourCCHEVC, 0x0000, 0x0010, 0x80, 0x00, 0x00, 0xAA, 0x00, 0x38, 0x9B, 0x71);

    private static MftRegisterTypeInfo H265OutputType = new MftRegisterTypeInfo()
    {
        MajorType = MfMediaTypeVideo,
        SubType = MfMediaTypeH265
    };
    private static MftRegisterTypeInfo HEVCOutputType = new MftRegisterTypeInfo()
    {
        MajorType = MfMediaTypeVideo,
        SubType = MfMediaTypeHEVC
    };

    /// <summary>
    /// Returns true on the first matching output type of any hardware transform, which ends the
    /// walk early.
    /// </summary>
    public static async Task<bool> IsH265HardwareEncoderPresentAsync()
    {
        return await Task.Run(() => {
            try
            {
                using (var transformsKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\MediaFoundation\Transforms"))
                {
                    foreach (var transformId in transformsKey.GetSubKeyNames())
                    {
                        using (var transformKey = transformsKey.OpenSubKey(transformId))
                        {
                            _ = (string)transformKey.GetValue(string.Empty);
                            // A value that is missing, or that has a different runtime type or
                            // registry kind, skips the transform. Both checks must pass.
                            if (transformKey.GetValue("MFTFlags") is int transformFlags
                                && transformKey.GetValueKind("MFTFlags") == RegistryValueKind.DWord)
                            {

                                MftEnumFlag flags = (MftEnumFlag)transformFlags;

                                if (flags.HasFlag(MftEnumFlag.HARDWARE))
                                {
                                    if (transformKey.GetValue("OutputTypes") is byte[] regOutputTypes
                                        && transformKey.GetValueKind("OutputTypes") == RegistryValueKind.Binary)
                                    {
                                        // Cast reinterprets the bytes without copying and yields
                                        // whole 32-byte records only. For example, a 96-byte value
                                        // gives 3 entries, and a 100-byte value also gives 3.
                                        var outputTypeInfo = MemoryMarshal.Cast<byte, MftRegisterTypeInfo>(regOutputTypes);

                                        for (int infoIdx = 0; infoIdx < outputTypeInfo.Length; infoIdx++)
                                        {
                                            if (outputTypeInfo[infoIdx] == H265OutputType ||
                                                outputTypeInfo[infoIdx] == HEVCOutputType)
                                            {
                                                return true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }

            return false;
        });
    }
}
