// Stand-in for CodeStage.AntiCheat.ObscuredTypes ObscuredInt/Float/Bool/Byte (anti-cheat library, headless): each holds its value XOR-masked in memory.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	// Each value gets its own mask; the default struct (mask 0, hidden 0) reads as 0/false, as a fresh field should.
	static class ObscuredMask
	{
		static int seed = 0x2F6B1D35;
		internal static int Next() { unchecked { seed = seed * 1103515245 + 12345; return seed | 1; } }
	}

	[Serializable]
	public struct ObscuredInt : IEquatable<ObscuredInt>, IFormattable
	{
		int mask, hidden;

		ObscuredInt(int value) { mask = ObscuredMask.Next(); hidden = value ^ mask; }
		/// <summary>
		/// Reading the value here runs no check, unlike the library, which, while its
		/// ObscuredCheatingDetector is running, keeps a plain copy beside the hidden value and
		/// reports any mismatch between them as cheating.
		/// </summary>
		int Value { get { return hidden ^ mask; } }

		public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
		public static implicit operator int(ObscuredInt value) { return value.Value; }
		public static ObscuredInt operator ++(ObscuredInt value) { return new ObscuredInt(value.Value + 1); }
		public static ObscuredInt operator --(ObscuredInt value) { return new ObscuredInt(value.Value - 1); }

		public bool Equals(ObscuredInt other) { return Value == other.Value; }
		public override bool Equals(object obj) { return obj is ObscuredInt other && Equals(other); }
		public override int GetHashCode() { return Value.GetHashCode(); }
		public override string ToString() { return Value.ToString(); }
		public string ToString(string format, IFormatProvider provider) { return Value.ToString(format, provider); }
	}

	[Serializable]
	public struct ObscuredFloat : IEquatable<ObscuredFloat>, IFormattable
	{
		int mask, hidden;

		ObscuredFloat(float value) { mask = ObscuredMask.Next(); hidden = BitConverter.SingleToInt32Bits(value) ^ mask; }
		float Value { get { return BitConverter.Int32BitsToSingle(hidden ^ mask); } }

		public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
		public static implicit operator float(ObscuredFloat value) { return value.Value; }

		public bool Equals(ObscuredFloat other) { return Value.Equals(other.Value); }
		public override bool Equals(object obj) { return obj is ObscuredFloat other && Equals(other); }
		public override int GetHashCode() { return Value.GetHashCode(); }
		public override string ToString() { return Value.ToString(); }
		public string ToString(string format, IFormatProvider provider) { return Value.ToString(format, provider); }
	}

	[Serializable]
	public struct ObscuredBool : IEquatable<ObscuredBool>
	{
		int mask, hidden;

		ObscuredBool(bool value) { mask = ObscuredMask.Next(); hidden = (value ? 1 : 0) ^ mask; }
		bool Value { get { return (hidden ^ mask) != 0; } }

		public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }
		public static implicit operator bool(ObscuredBool value) { return value.Value; }

		public bool Equals(ObscuredBool other) { return Value == other.Value; }
		public override bool Equals(object obj) { return obj is ObscuredBool other && Equals(other); }
		public override int GetHashCode() { return Value.GetHashCode(); }
		public override string ToString() { return Value.ToString(); }
	}

	[Serializable]
	public struct ObscuredByte : IEquatable<ObscuredByte>
	{
		byte mask, hidden;

		ObscuredByte(byte value) { mask = (byte)ObscuredMask.Next(); hidden = (byte)(value ^ mask); }
		byte Value { get { return (byte)(hidden ^ mask); } }

		public static implicit operator ObscuredByte(byte value) { return new ObscuredByte(value); }
		public static implicit operator byte(ObscuredByte value) { return value.Value; }

		public bool Equals(ObscuredByte other) { return Value == other.Value; }
		public override bool Equals(object obj) { return obj is ObscuredByte other && Equals(other); }
		public override int GetHashCode() { return Value.GetHashCode(); }
		public override string ToString() { return Value.ToString(); }
	}
}
