/*
 * Holds an IPv4 address as four octet bytes plus an int port, in a form Unity can serialize and
 * the binary provider can send. Text enters through the IP and IPandPort setters or the string
 * constructors, which parse and throw FormatException on bad input, while the octet properties
 * clamp instead of throwing. IsValid and IsValidIpAddressString apply different rules, so passing
 * one does not imply passing the other. Equality and hashing use the octets and the port, but
 * ordering uses the octets only.
 */
namespace CalriNia.Services.MultiUser
{
    #region Usings

    using System;
    using System.Net;
    using CalriNia.VeldeLin.Definitions.Serialization;
    using UnityEngine;

    #endregion

    [Serializable]
    public class SerializedIpAddress
        : CalriNia.VeldeLin.Definitions.Serialization.ISynchronizable, IEquatable<SerializedIpAddress>,
          IComparable<SerializedIpAddress>
    {
        private const           byte           IP_MIN   = 0;
        private const           byte           IP_MAX   = 254;
        
        private const int PORT_MIN = 1;
        private const int PORT_MAX = int.MaxValue;
        private const int PORT_WARN = 8000;

        [SerializeField] private byte _a = 127;
        [SerializeField] private byte _b;
        [SerializeField] private byte _c;
        [SerializeField] private byte _d = 1;

        [SerializeField] private int _port = 8000;

        public SerializedIpAddress()
        {
        }

        /// <summary>
        /// The port is a ushort here, so it arrives in the range 0..65535. The other constructors
        /// accept any int.
        /// </summary>
        public SerializedIpAddress(byte a, byte b, byte c, byte d, ushort port)
        {
            _a    = a;
            _b    = b;
            _c    = c;
            _d    = d;
            _port = port;
        }

        /// <summary>
        /// Goes through the IPandPort setter, so a malformed string throws FormatException. The IP
        /// part may already be stored before the port fails to parse.
        /// </summary>
        public SerializedIpAddress(string ipAndPort)
        {
            IPandPort = ipAndPort;
        }

        /// <summary>
        /// The IP setter runs first, so a bad address throws before the port is stored. The port is
        /// stored as given, with no range check.
        /// </summary>
        public SerializedIpAddress(string ip, int port)
        {
            IP    = ip;
            _port = port;
        }

        /// <summary>
        /// Reads only the first four address bytes, so it is meant for IPv4 endpoints.
        /// </summary>
        public SerializedIpAddress(IPEndPoint endPoint)
        {
            byte[] ip = endPoint.Address.GetAddressBytes();
            _a    = ip[0];
            _b    = ip[1];
            _c    = ip[2];
            _d    = ip[3];
            _port = endPoint.Port;
        }


        /// <summary>
        /// The octet setters clamp: A to 1..254, B and C to 0..254, D to 0..255. For example, A = 0
        /// stores 1 and B = 255 stores 254. The constructors and the IP setter write the fields
        /// without clamping.
        /// </summary>
        public byte A
        {
            get => _a;
            // Mathf.Clamp works on ints, so the cast back to byte cannot overflow: the clamped
            // value always lies within the byte bounds passed in.
            set => _a = Clamp(value, 1, IP_MAX);
        }

        public byte B
        {
            get => _b;
            set => _b = Clamp(value, IP_MIN, IP_MAX);
        }

        public byte C
        {
            get => _c;
            set => _c = Clamp(value, IP_MIN, IP_MAX);
        }

        public byte D
        {
            get => _d;
            set => _d = Clamp(value, IP_MIN, 255);
        }

        public int Port
        {
            get => _port;
            set => _port = value;
        }

        public string IP
        {
            get => $"{_a}.{_b}.{_c}.{_d}";

            set
            {
                string[] splitted = value.Trim().Split('.');
                if (splitted.Length != 4)
                {
                    throw new FormatException("Expected \"XXX.XXX.XXX.XXX\" but got \"" + value + "\"");
                }

                // Each octet is parsed straight into its field, so a failure on a later octet
                // leaves the earlier ones already overwritten. For example, "10.20.x.1" stores 10
                // and 20, then throws at the third part. byte.TryParse rejects values above 255
                // and negative values.
                if (!byte.TryParse(splitted[0].Trim(), out _a))
                {
                    throw new FormatException("Expected \"XXX.XXX.XXX.XXX\" but got \"" + value + "\"");
                }

                if (!byte.TryParse(splitted[1].Trim(), out _b))
                {
                    throw new FormatException("Expected \"XXX.XXX.XXX.XXX\" but got \"" + value + "\"");
                }

                if (!byte.TryParse(splitted[2].Trim(), out _c))
                {
                    throw new FormatException("Expected \"XXX.XXX.XXX.XXX\" but got \"" + value + "\"");
                }

                if (!byte.TryParse(splitted[3].Trim(), out _d))
                {
                    throw new FormatException("Expected \"XXX.XXX.XXX.XXX\" but got \"" + value + "\"");
                }
            }
        }

        public string IPandPort
        {
            get => $"{IP}:{_port}";

            set
            {
                string[] splitted = value.Trim().Split(':');
                if (splitted.Length != 2)
                {
                    throw new FormatException("Expected \"XXX.XXX.XXX.XXX:XXXXXX\" but got \"" + value + "\"");
                }

                IP = splitted[0];

                // A failed int.TryParse writes 0 into _port before the exception is thrown, and
                // the IP has already been replaced.
                if (!int.TryParse(splitted[1].Trim(), out _port))
                {
                    throw new FormatException("Expected \"XXX.XXX.XXX.XXX:XXXXXX\" but got \"" + value + "\"");
                }
            }
        }


        /// <summary>
        /// Accepts "a.b.c.d" or "a.b.c.d:port", with octets of 0..255 and any int as port. It does
        /// not apply the IsValid ranges.
        /// </summary>
        public static bool IsValidIpAddressString(string address)
        {
            if (string.IsNullOrWhiteSpace(address))
                return false;

            var colonSplit = address.Trim().Split(':');
            if (colonSplit.Length != 1 && colonSplit.Length != 2) return false;

            if (string.IsNullOrWhiteSpace(colonSplit[0]))
                return false;

            // ReSharper disable once SuggestVarOrType_Elsewhere
            string[] ipSplit = colonSplit[0].Trim().Split('.');
            if (ipSplit.Length != 4) return false;

            if (string.IsNullOrWhiteSpace(ipSplit[0]))
                return false;

            if (string.IsNullOrWhiteSpace(ipSplit[1]))
                return false;

            if (string.IsNullOrWhiteSpace(ipSplit[2]))
                return false;

            if (string.IsNullOrWhiteSpace(ipSplit[3]))
                return false;

            // ipByte is only a target for TryParse; the parsed values are discarded because only
            // parseability is checked here.
            byte ipByte;
            if (!byte.TryParse(ipSplit[0].Trim(), out ipByte))
            {
                return false;
            }

            if (!byte.TryParse(ipSplit[1].Trim(), out ipByte))
            {
                return false;
            }

            if (!byte.TryParse(ipSplit[2].Trim(), out ipByte))
            {
                return false;
            }

            if (!byte.TryParse(ipSplit[3].Trim(), out ipByte))
            {
                return false;
            }

            if (colonSplit.Length == 2)
            {
                if (string.IsNullOrWhiteSpace(colonSplit[1]))
                    return false;
                int port;
                if (!int.TryParse(colonSplit[1].Trim(), out port))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Dereferences its argument, so passing null throws.
        /// </summary>
        public static bool IsValidAddress(SerializedIpAddress ip)
        {
            return ip.IsValid;
        }

        public bool IsValid => 0 < _a && _a < 254 && 0 < _d && _d < 254 && 1 < _port;

        /// <summary>
        /// Order is A, B, C, D, then port. FromBytes reads in the same order, so the two must
        /// change together.
        /// </summary>
        public byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            // Sized for exactly four bytes plus one int, the same fields FromBytes reads back.
            ByteBuffer buffer = new ByteBuffer((4 * serializationProvider.SizeofByte) +
                                               serializationProvider.SizeofINT);
            buffer.Insert(_a);
            buffer.Insert(_b);
            buffer.Insert(_c);
            buffer.Insert(_d);

            buffer.Insert(serializationProvider.ToBytes(_port));

            return buffer.Array;
        }

        public void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            // Overwrites every field in the order ToBytes writes them, and the segment is passed
            // by ref to each provider read.
            _a    = serializationProvider.ReadByte(ref bytes);
            _b    = serializationProvider.ReadByte(ref bytes);
            _c    = serializationProvider.ReadByte(ref bytes);
            _d    = serializationProvider.ReadByte(ref bytes);
            _port = serializationProvider.ReadInt(ref bytes);
        }

        private byte Clamp(byte input, byte min, byte max)
        {
            return (byte) Mathf.Clamp(input, min, max);
        }

        /// <summary>
        /// Equality covers all four octets and the port.
        /// </summary>
        public bool Equals(SerializedIpAddress other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // This comparison is reached from both Equals overloads and from operator ==.
            return _a == other._a && _b == other._b && _c == other._c && _d == other._d && _port == other._port;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The exact runtime type must match, so an instance of a derived type never equals a
            // base instance, even when every field is the same.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((SerializedIpAddress) obj);
        }

        /// <summary>
        /// Combines the same five fields as Equals, so equal addresses hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            // Unchecked lets the multiply-by-397 steps wrap around on overflow instead of
            // throwing.
            unchecked
            {
                var hashCode = _a.GetHashCode();
                hashCode = (hashCode * 397) ^ _b.GetHashCode();
                hashCode = (hashCode * 397) ^ _c.GetHashCode();
                hashCode = (hashCode * 397) ^ _d.GetHashCode();
                hashCode = (hashCode * 397) ^ _port.GetHashCode();
                return hashCode;
            }
        }

        public static bool operator ==(SerializedIpAddress lhs, SerializedIpAddress rhs)
        {
            // Two null operands are equal and a null left operand alone is unequal. A null right
            // operand is handled by Equals, which returns false.
            if (lhs is null)
            {
                if (rhs is null)
                {
                    return true;
                }

                return false;
            }

            return lhs.Equals(rhs);
        }

        public static bool operator !=(SerializedIpAddress lhs, SerializedIpAddress rhs)
        {
            return !(lhs == rhs);
        }

        /// <summary>
        /// Compares octet by octet from A to D and ignores the port, so two addresses differing
        /// only in port compare as 0.
        /// </summary>
        public int CompareTo(SerializedIpAddress ip)
        {
            var parts = new System.Collections.Generic.List<IpPartCouple>();
            parts.Add(new IpPartCouple {ValOne = ip.A, ValTwo = A});
            parts.Add(new IpPartCouple {ValOne = ip.B, ValTwo = B});
            parts.Add(new IpPartCouple {ValOne = ip.C, ValTwo = C});
            parts.Add(new IpPartCouple {ValOne = ip.D, ValTwo = D});

            int cmp = 0;
            foreach (var couple in parts)
            {
                cmp = couple.ValOne.CompareTo(couple.ValTwo);
                if (cmp != 0)
                {
                    return cmp;
                }
            }

            // Reached only when all four octets match, so cmp is 0 at this point.
            return cmp;
        }


        /// <summary>
        /// Shows the address without the port; IPandPort includes it.
        /// </summary>
        public override string ToString()
        {
            return IP ?? "";
        }
    }
}
