// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredInt (outside code): an int that is not kept as its plain value in memory, used exactly like an int.
using System;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// Keeps value * K (K odd, so the mapping is one-to-one over all ints and 0 stays 0: a default
    /// ObscuredInt is 0). The same value always has the same hidden form, so GetEncrypted can be compared.
    /// </summary>
    [Serializable]
    [JsonConverter(typeof(ObscuredIntJsonConverter))]
    public struct ObscuredInt : IEquatable<ObscuredInt>, IComparable<ObscuredInt>, IComparable<int>, IComparable, IFormattable
    {
        private const uint Key = 0x9E3779B1u;
        private static readonly uint InverseKey = Inverse(Key);

        private int _hidden;

        private ObscuredInt(int value)
        {
            _hidden = Hide(value);
        }

        /// <summary>The hidden form of the value.</summary>
        public int GetEncrypted()
        {
            return _hidden;
        }

        private int GetDecrypted()
        {
            return Reveal(_hidden);
        }

        private static int Hide(int value)
        {
            return unchecked((int)((uint)value * Key));
        }

        private static int Reveal(int hidden)
        {
            return unchecked((int)((uint)hidden * InverseKey));
        }

        /// <summary>The inverse of an odd number modulo 2^32 (each Newton step doubles the correct bits).</summary>
        private static uint Inverse(uint odd)
        {
            uint inverse = odd;
            for (int i = 0; i < 5; i++)
            {
                inverse = unchecked(inverse * (2u - odd * inverse));
            }
            return inverse;
        }

        public static implicit operator ObscuredInt(int value)
        {
            return new ObscuredInt(value);
        }

        public static implicit operator int(ObscuredInt value)
        {
            return value.GetDecrypted();
        }

        public static ObscuredInt operator ++(ObscuredInt value)
        {
            return new ObscuredInt(unchecked(value.GetDecrypted() + 1));
        }

        public static ObscuredInt operator --(ObscuredInt value)
        {
            return new ObscuredInt(unchecked(value.GetDecrypted() - 1));
        }

        public static bool operator ==(ObscuredInt a, ObscuredInt b)
        {
            return a._hidden == b._hidden;
        }

        public static bool operator !=(ObscuredInt a, ObscuredInt b)
        {
            return a._hidden != b._hidden;
        }

        public bool Equals(ObscuredInt other)
        {
            return _hidden == other._hidden;
        }

        public override bool Equals(object obj)
        {
            if (obj is ObscuredInt)
            {
                return Equals((ObscuredInt)obj);
            }
            if (obj is int)
            {
                return GetDecrypted() == (int)obj;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return GetDecrypted().GetHashCode();
        }

        public int CompareTo(ObscuredInt other)
        {
            return GetDecrypted().CompareTo(other.GetDecrypted());
        }

        public int CompareTo(int other)
        {
            return GetDecrypted().CompareTo(other);
        }

        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }
            if (obj is ObscuredInt)
            {
                return CompareTo((ObscuredInt)obj);
            }
            if (obj is int)
            {
                return CompareTo((int)obj);
            }
            throw new ArgumentException("Not an int or ObscuredInt", "obj");
        }

        public override string ToString()
        {
            return GetDecrypted().ToString();
        }

        public string ToString(string format)
        {
            return GetDecrypted().ToString(format);
        }

        public string ToString(IFormatProvider provider)
        {
            return GetDecrypted().ToString(provider);
        }

        public string ToString(string format, IFormatProvider provider)
        {
            return GetDecrypted().ToString(format, provider);
        }
    }

    /// <summary>
    /// In JSON an ObscuredInt is written and read as its plain number.
    /// </summary>
    public sealed class ObscuredIntJsonConverter : JsonConverter<ObscuredInt>
    {
        public override void WriteJson(JsonWriter writer, ObscuredInt value, JsonSerializer serializer)
        {
            writer.WriteValue((int)value);
        }

        public override ObscuredInt ReadJson(JsonReader reader, Type objectType, ObscuredInt existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return default(ObscuredInt);
            }
            return Convert.ToInt32(reader.Value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}

namespace CodeStage.AntiCheat.Storage
{
    // Named only by a using line (Arena.cs); nothing from it is used.
}
