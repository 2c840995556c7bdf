using System;
using System.Globalization;
using Unity.Netcode;

namespace _Absorber.Core.Services.NatoSymbology
{
    /// <summary>
    /// A 20-digit symbol identification code (SIDC) of the NATO joint military symbology, kept as
    /// its two halves: set A (digits 1-10: version, context, standard identity, symbol set, status,
    /// HQ/task force/dummy, amplifier) and set B (digits 11-20: entity, entity type, entity
    /// subtype, sector 1 and sector 2 modifiers), each read as a decimal number. The default value
    /// is all zeros.
    /// </summary>
    [Serializable]
    public struct SymbolIdentificationCode : INetworkSerializable, IEquatable<SymbolIdentificationCode>
    {
        public const int Length = 20;
        private const int HalfLength = 10;

        public uint SetA;
        public uint SetB;

        public SymbolIdentificationCode(uint setA, uint setB)
        {
            SetA = setA;
            SetB = setB;
        }

        /// <summary>
        /// Reads the 20 decimal digits; anything else throws FormatException (surrounding white
        /// space is ignored).
        /// </summary>
        public SymbolIdentificationCode(string sidc)
        {
            if (sidc == null)
                throw new ArgumentNullException(nameof(sidc));

            sidc = sidc.Trim();
            if (sidc.Length != Length)
                throw new FormatException($"A symbol identification code has {Length} digits, \"{sidc}\" has {sidc.Length}");
            foreach (char c in sidc)
                if (c < '0' || c > '9')
                    throw new FormatException($"\"{sidc}\" is not a symbol identification code: only digits are allowed");

            if (!uint.TryParse(sidc.AsSpan(0, HalfLength), NumberStyles.None, CultureInfo.InvariantCulture, out SetA)
                || !uint.TryParse(sidc.AsSpan(HalfLength, HalfLength), NumberStyles.None, CultureInfo.InvariantCulture, out SetB))
                throw new FormatException($"\"{sidc}\" is not a symbol identification code: a half exceeds {uint.MaxValue}");
        }

        /// <summary>
        /// True for the civilian symbol set.
        /// </summary>
        public bool isCivilian => GetSymbolSet() == SymbolSet.Civil;

        public SymbolStandardIdentityContext GetStandardIdentityContext() => (SymbolStandardIdentityContext)DigitsA(3, 1);

        public SymbolStandardIdentity GetStandardIdentity() => (SymbolStandardIdentity)DigitsA(4, 1);

        public SymbolSet GetSymbolSet() => (SymbolSet)DigitsA(5, 2);

        public byte GetSymbolEntity() => (byte)DigitsB(11, 2);

        public byte GetSymbolEntityType() => (byte)DigitsB(13, 2);

        public byte GetSymbolEntitySubType() => (byte)DigitsB(15, 2);

        /// <summary>
        /// The same code with another standard identity (4th digit).
        /// </summary>
        public SymbolIdentificationCode ChangeIdentity(SymbolStandardIdentity identity)
        {
            uint current = DigitsA(4, 1);
            uint place = Pow10(HalfLength - 4);
            return new SymbolIdentificationCode(SetA - current * place + (uint)identity * place, SetB);
        }

        /// <summary>
        /// The 20 digits.
        /// </summary>
        public override string ToString()
        {
            return SetA.ToString("D10", CultureInfo.InvariantCulture) + SetB.ToString("D10", CultureInfo.InvariantCulture);
        }

        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            serializer.SerializeValue(ref SetA);
            serializer.SerializeValue(ref SetB);
        }

        public bool Equals(SymbolIdentificationCode other) => SetA == other.SetA && SetB == other.SetB;

        public override bool Equals(object obj) => obj is SymbolIdentificationCode other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(SetA, SetB);

        public static bool operator ==(SymbolIdentificationCode left, SymbolIdentificationCode right) => left.Equals(right);

        public static bool operator !=(SymbolIdentificationCode left, SymbolIdentificationCode right) => !left.Equals(right);

        /// <summary>
        /// Digits of set A by their 1-based position in the full code.
        /// </summary>
        private uint DigitsA(int position, int count) => Digits(SetA, position, count);

        /// <summary>
        /// Digits of set B by their 1-based position in the full code (11-20).
        /// </summary>
        private uint DigitsB(int position, int count) => Digits(SetB, position - HalfLength, count);

        private static uint Digits(uint half, int position, int count)
        {
            // Position 1 is the most significant of the ten digits.
            uint shifted = half / Pow10(HalfLength - (position + count - 1));
            return shifted % Pow10(count);
        }

        private static uint Pow10(int exponent)
        {
            uint result = 1;
            for (int i = 0; i < exponent; i++)
                result *= 10;
            return result;
        }
    }
}
