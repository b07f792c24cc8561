// Stand-in for CodeStage Anti-Cheat Toolkit's obscured types (CodeStage.AntiCheat.ObscuredTypes).
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	// Each value is held XOR-ed with a random key of its own, so the plain value is not in memory.
	public struct ObscuredInt : IEquatable<ObscuredInt>, IFormattable
	{
		private int key;
		private int hidden;

		private ObscuredInt(int value)
		{
			key = Random.Shared.Next();
			hidden = value ^ key;
		}

		/// <summary>
		/// Reading only undoes the XOR. No decoy copy is kept and nothing is checked, so a value
		/// changed in memory is never reported here, unlike the toolkit, whose obscured types can
		/// report it to its cheating detector.
		/// </summary>
		private int Value { get { return hidden ^ key; } }

		public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
		public static implicit operator int(ObscuredInt value) { return value.Value; }
		public static ObscuredInt operator ++(ObscuredInt value) { return new ObscuredInt(value.Value + 1); }

		public bool Equals(ObscuredInt other) { return Value == other.Value; }
		public override bool Equals(object obj) { return obj is ObscuredInt o && Equals(o); }
		public override int GetHashCode() { return Value.GetHashCode(); }
		public override string ToString() { return Value.ToString(); }
		public string ToString(string format, IFormatProvider provider) { return Value.ToString(format, provider); }
	}

	public struct ObscuredLong : IEquatable<ObscuredLong>, IFormattable
	{
		private long key;
		private long hidden;

		private ObscuredLong(long value)
		{
			key = Random.Shared.NextInt64();
			hidden = value ^ key;
		}

		private long Value { get { return hidden ^ key; } }

		public static implicit operator ObscuredLong(long value) { return new ObscuredLong(value); }
		public static implicit operator long(ObscuredLong value) { return value.Value; }

		public bool Equals(ObscuredLong other) { return Value == other.Value; }
		public override bool Equals(object obj) { return obj is ObscuredLong o && Equals(o); }
		public override int GetHashCode() { return Value.GetHashCode(); }
		public override string ToString() { return Value.ToString(); }
		public string ToString(string format, IFormatProvider provider) { return Value.ToString(format, provider); }
	}

	// The float's bits are masked.
	public struct ObscuredFloat : IEquatable<ObscuredFloat>, IFormattable
	{
		private int key;
		private int hidden;

		private ObscuredFloat(float value)
		{
			key = Random.Shared.Next();
			hidden = BitConverter.SingleToInt32Bits(value) ^ key;
		}

		private float Value { get { return BitConverter.Int32BitsToSingle(hidden ^ key); } }

		public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
		public static implicit operator float(ObscuredFloat value) { return value.Value; }

		public bool Equals(ObscuredFloat other) { return Value.Equals(other.Value); }
		public override bool Equals(object obj) { return obj is ObscuredFloat o && Equals(o); }
		public override int GetHashCode() { return Value.GetHashCode(); }
		public override string ToString() { return Value.ToString(); }
		public string ToString(string format, IFormatProvider provider) { return Value.ToString(format, provider); }
	}

	public struct ObscuredBool : IEquatable<ObscuredBool>
	{
		private int key;
		private int hidden;

		private ObscuredBool(bool value)
		{
			key = Random.Shared.Next();
			hidden = (value ? 1 : 0) ^ key;
		}

		private bool Value { get { return (hidden ^ key) != 0; } }

		public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }
		public static implicit operator bool(ObscuredBool value) { return value.Value; }

		public bool Equals(ObscuredBool other) { return Value == other.Value; }
		public override bool Equals(object obj) { return obj is ObscuredBool o && Equals(o); }
		public override int GetHashCode() { return Value.GetHashCode(); }
		public override string ToString() { return Value.ToString(); }
	}

	// A class, as in the toolkit: null stays null both ways.
	public sealed class ObscuredString : IEquatable<ObscuredString>
	{
		private readonly int key;
		private readonly char[] hidden;

		private ObscuredString(string value)
		{
			key = Random.Shared.Next();
			hidden = new char[value.Length];
			for (int i = 0; i < value.Length; i++)
			{
				hidden[i] = (char)(value[i] ^ Mask(i));
			}
		}

		private char Mask(int i) { return (char)((key >> (i % 3 * 8)) + i); }

		private string Value
		{
			get
			{
				var chars = new char[hidden.Length];
				for (int i = 0; i < chars.Length; i++)
				{
					chars[i] = (char)(hidden[i] ^ Mask(i));
				}
				return new string(chars);
			}
		}

		public static implicit operator ObscuredString(string value) { return value == null ? null : new ObscuredString(value); }
		public static implicit operator string(ObscuredString value) { return value is null ? null : value.Value; }

		public static bool operator ==(ObscuredString a, ObscuredString b)
		{
			return ReferenceEquals(a, b) || (a is not null && b is not null && a.Value == b.Value);
		}

		public static bool operator !=(ObscuredString a, ObscuredString b) { return !(a == b); }

		public bool Equals(ObscuredString other) { return other is not null && Value == other.Value; }
		public override bool Equals(object obj) { return Equals(obj as ObscuredString); }
		public override int GetHashCode() { return Value.GetHashCode(); }
		public override string ToString() { return Value; }
	}
}
