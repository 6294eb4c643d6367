/*
 * Implements typed values for an interpreter's evaluation stack: 32-bit integers with arithmetic
 * and bitwise operations, 64-bit unsigned values, characters, enums, array-element references and
 * a wrapper that places memory barriers around reads and writes. The static operations on IntValue
 * and UInt64Value read their operands through the shared StackValue conversion methods. They build
 * a new result and pass a flag word to SetIntValue, using bit 1 for overflow, 2 for a zero result
 * and 4 for a set sign bit. Bit 8 in the right operand's GetIntValue word selects unsigned
 * division, multiplication and sign checks.
 */
using System;
using System.Reflection;
using System.Threading;

public partial class DynamicValue
{
	private sealed partial class IntValue : ConcreteValue
	{
		/// <summary>
		/// Computes ~a | ~b, which equals ~(a &amp; b). With both operands 0xFFFFFFFF the result is
		/// 0 and flag 2 is set. With a left operand of 0 the result is 0xFFFFFFFF and flag 4 is
		/// set. The zero and sign flags are exclusive because of the else-if.
		/// </summary>
		public static StackValue BitwiseNand(StackValue left, StackValue right)
		{
			uint bits = ~left.ToUInt32() | ~right.ToUInt32();
			IntValue result = new IntValue((int)bits);
			int flags = 0;
			if (bits == 0)
			{
				flags |= 2;
			}
			else if (bits >> 31 != 0)
			{
				flags |= 4;
			}
			result.SetIntValue(flags);
			return result;
		}

		public static StackValue ShiftLeft(StackValue left, StackValue right)
		{
			int value = left.ToInt32();
			int count = right.ToInt32();
			// Masking the count to 0..31 makes a count of 33 shift by 1, matching the CLI rule for
			// 32-bit shifts.
			return new IntValue(value << (count & 0x1F));
		}

		public override IntPtr ToIntPtr()
		{
			return new IntPtr(intValue);
		}

		public override object GetRawValue()
		{
			return intValue;
		}

		/// <summary>
		/// Computes ~(a | b). For example, 1 and 2 give ~3 = 0xFFFFFFFC, which sets the sign flag
		/// 4.
		/// </summary>
		public static StackValue BitwiseNor(StackValue left, StackValue right)
		{
			uint bits = ~left.ToUInt32() & ~right.ToUInt32();
			IntValue result = new IntValue((int)bits);
			int flags = 0;
			if (bits == 0)
			{
				flags |= 2;
			}
			else if (bits >> 31 != 0)
			{
				flags |= 4;
			}
			result.SetIntValue(flags);
			return result;
		}

		public override char ToChar()
		{
			return (char)intValue;
		}

		public override void SetRawValue(object value)
		{
			// Convert.ToInt32 rounds fractional inputs, throws OverflowException when the value is
			// out of Int32 range, and maps a null object to 0.
			intValue = Convert.ToInt32(value);
		}

		public override short ToInt16()
		{
			return (short)intValue;
		}

		public static StackValue Divide(StackValue left, StackValue right)
		{
			// When bit 8 is set, the operands are divided as unsigned. For example, -2 / 2 gives
			// 0xFFFFFFFE / 2 = 0x7FFFFFFF, whereas signed division gives -1. Either path throws
			// DivideByZeroException for a zero divisor.
			if ((right.GetIntValue() & 8) != 0)
			{
				return new IntValue((int)(left.ToUInt32() / right.ToUInt32()));
			}
			return new IntValue(left.ToInt32() / right.ToInt32());
		}

		public override uint ToUInt32()
		{
			return (uint)intValue;
		}

		/// <summary>
		/// Keeps only the low 32 bits of the product and sets only overflow flag 1, never the zero
		/// or sign flags.
		/// </summary>
		public static StackValue Multiply(StackValue left, StackValue right)
		{
			uint leftBits = left.ToUInt32();
			uint rightBits = right.ToUInt32();
			ulong product = (ulong)leftBits * rightBits;
			uint low = (uint)product;
			IntValue result = new IntValue((int)low);
			int flags = 0;
			if ((right.GetIntValue() & 8) != 0)
			{
				// In the unsigned case, any bit in the high word means the product does not fit.
				// For example, 0x10000 * 0x10000 = 0x100000000, which leaves a low word of 0 with
				// flag 1 set.
				if ((product & 0xFFFFFFFF00000000UL) != 0)
				{
					flags |= 1;
				}
			}
			else
			{
				long signedProduct = (long)(int)leftBits * (int)rightBits;
				// In the signed case, the high word must equal the sign extension of the low word.
				// For example, 65536 * 32768 = 2^31 has a high word of 0 but a low word of
				// int.MinValue, whose sign is -1, so overflow is flagged.
				if ((int)(signedProduct >> 32) != ((int)low >> 31))
				{
					flags |= 1;
				}
			}
			result.SetIntValue(flags);
			return result;
		}

		public static StackValue Narrow(StackValue source)
		{
			ulong raw = source.ToUInt64();
			int flags = 0;
			// The source is read as unsigned, so 2147483648 sets flag 1 and is truncated to
			// int.MinValue.
			if (raw > int.MaxValue)
			{
				flags |= 1;
			}
			StackValue result = new IntValue((int)raw);
			result.SetIntValue(flags);
			return result;
		}

		public IntValue(int value)
		{
			intValue = value;
		}
	}

	/// <summary>
	/// Forwards every operation to the inner value. Reads take the inner result before a full
	/// fence, and writes issue the fence first, so each access is ordered against the surrounding
	/// memory operations.
	/// </summary>
	private sealed class BarrierWrapper : ConcreteValue
	{
		private StackValue inner;

		public override uint ToUInt32()
		{
			uint result = inner.ToUInt32();
			Thread.MemoryBarrier();
			return result;
		}

		public override void SetRawValue(object value)
		{
			Thread.MemoryBarrier();
			inner.SetRawValue(value);
		}

		public override sbyte ToSByte()
		{
			sbyte result = inner.ToSByte();
			Thread.MemoryBarrier();
			return result;
		}

		/// <summary>
		/// IsNull and GetNativeType forward without a fence.
		/// </summary>
		public override bool IsNull()
		{
			return inner.IsNull();
		}

		public override StackValue Copy()
		{
			// This wrapper cannot be duplicated; Copy always throws.
			throw new InvalidOperationException();
		}

		public override int ToInt32()
		{
			int result = inner.ToInt32();
			Thread.MemoryBarrier();
			return result;
		}

		public override double ToDouble()
		{
			double result = inner.ToDouble();
			Thread.MemoryBarrier();
			return result;
		}

		public override void SetFieldValue(FieldInfo field, object value)
		{
			Thread.MemoryBarrier();
			inner.SetFieldValue(field, value);
		}

		public override object GetFieldValue(FieldInfo field)
		{
			object result = inner.GetFieldValue(field);
			Thread.MemoryBarrier();
			return result;
		}

		public override bool ToBoolean()
		{
			bool result = inner.ToBoolean();
			Thread.MemoryBarrier();
			return result;
		}

		public override object GetRawValue()
		{
			object result = inner.GetRawValue();
			Thread.MemoryBarrier();
			return result;
		}

		public override short ToInt16()
		{
			short result = inner.ToInt16();
			Thread.MemoryBarrier();
			return result;
		}

		public override ulong ToUInt64()
		{
			ulong result = inner.ToUInt64();
			Thread.MemoryBarrier();
			return result;
		}

		public override Type GetNativeType()
		{
			return inner.GetNativeType();
		}

		public override ushort ToUInt16()
		{
			ushort result = inner.ToUInt16();
			Thread.MemoryBarrier();
			return result;
		}

		public override long ToInt64()
		{
			long result = inner.ToInt64();
			Thread.MemoryBarrier();
			return result;
		}

		public override byte ToByte()
		{
			byte result = inner.ToByte();
			Thread.MemoryBarrier();
			return result;
		}

		public override float ToSingle()
		{
			float result = inner.ToSingle();
			Thread.MemoryBarrier();
			return result;
		}
	}

	private sealed class UInt64Value : StackValue
	{
		private ulong value;

		public override ushort ToUInt16()
		{
			return (ushort)value;
		}

		public override object GetRawValue()
		{
			return value;
		}

		public override ConcreteValue GetStructure()
		{
			// The 64-bit pattern is reinterpreted rather than range-checked, so ulong.MaxValue
			// becomes LongValue(-1).
			return new LongValue(ToInt64());
		}

		public override uint ToUInt32()
		{
			return (uint)value;
		}

		public override StackValue Copy()
		{
			return new UInt64Value(value);
		}

		public static StackValue ToSignedValue(StackValue source)
		{
			ulong raw = source.ToUInt64();
			int flags = 0;
			// Overflow is flagged only when bit 8 is clear and the value exceeds long.MaxValue.
			// For example, 2^63 sets flag 1 and becomes long.MinValue.
			if ((source.GetIntValue() & 8) == 0 && raw > long.MaxValue)
			{
				flags |= 1;
			}
			StackValue result = new LongValue((long)raw);
			result.SetIntValue(flags);
			return result;
		}

		public override void SetRawValue(object newValue)
		{
			value = Convert.ToUInt64(newValue);
		}

		public override ulong ToUInt64()
		{
			return value;
		}

		public override Type GetNativeType()
		{
			return typeof(ulong);
		}

		public override byte ToByte()
		{
			return (byte)value;
		}

		public override short ToInt16()
		{
			return (short)value;
		}

		public override sbyte ToSByte()
		{
			return (sbyte)value;
		}

		public override long ToInt64()
		{
			return (long)value;
		}

		public override int ToInt32()
		{
			return (int)value;
		}

		public UInt64Value(ulong initialValue)
		{
			value = initialValue;
		}
	}

	private sealed class CharValue : StackValue
	{
		private char value;

		public override StackValue Copy()
		{
			return new CharValue(value);
		}

		public override ConcreteValue GetStructure()
		{
			return new IntValue(ToInt32());
		}

		public override byte ToByte()
		{
			return (byte)value;
		}

		public override uint ToUInt32()
		{
			return value;
		}

		public override ushort ToUInt16()
		{
			return value;
		}

		public override object GetRawValue()
		{
			return value;
		}

		public override int ToInt32()
		{
			return value;
		}

		public override void SetRawValue(object newValue)
		{
			value = Convert.ToChar(newValue);
		}

		public override sbyte ToSByte()
		{
			// Truncates to the low byte, so U+00E9 gives -23.
			return (sbyte)value;
		}

		public override short ToInt16()
		{
			return (short)value;
		}

		public override Type GetNativeType()
		{
			return typeof(char);
		}
	}

	/// <summary>
	/// Keeps the boxed enum for GetNativeType and GetRawValue, and a numeric inner value that
	/// receives all conversions. SetRawValue updates both fields together.
	/// </summary>
	private sealed class EnumValue : ConcreteValue
	{
		private StackValue inner;

		private Enum value;

		public override void SetRawValue(object newValue)
		{
			if (newValue == null)
			{
				throw new ArgumentException();
			}
			value = (Enum)newValue;
			inner = WrapEnum(value);
		}

		public override IntPtr ToIntPtr()
		{
			// Uses the 64-bit conversion when pointers are not 4 bytes, so values above 32 bits
			// are kept.
			if (IntPtr.Size != 4)
			{
				return new IntPtr(ToInt64());
			}
			return new IntPtr(ToInt32());
		}

		public override byte ToByte()
		{
			return inner.ToByte();
		}

		public override ulong ToUInt64()
		{
			return inner.ToUInt64();
		}

		public override Type GetNativeType()
		{
			return value.GetType();
		}

		public override short ToInt16()
		{
			return inner.ToInt16();
		}

		public override sbyte ToSByte()
		{
			return inner.ToSByte();
		}

		public override uint ToUInt32()
		{
			return inner.ToUInt32();
		}

		public override long ToInt64()
		{
			return inner.ToInt64();
		}

		public override int ToInt32()
		{
			return inner.ToInt32();
		}

		public override double ToDouble()
		{
			return inner.ToDouble();
		}

		public override UIntPtr ToUIntPtr()
		{
			if (IntPtr.Size != 4)
			{
				return new UIntPtr(ToUInt64());
			}
			return new UIntPtr(ToUInt32());
		}

		public override float ToSingle()
		{
			return inner.ToSingle();
		}

		public override ushort ToUInt16()
		{
			return inner.ToUInt16();
		}

		public override object GetRawValue()
		{
			return value;
		}

		private static StackValue WrapEnum(Enum enumValue)
		{
			switch (enumValue.GetTypeCode())
			{
			case TypeCode.Byte:
			case TypeCode.UInt16:
			case TypeCode.UInt32:
				// Unsigned underlying types are widened without sign and then cast, so a UInt32
				// enum holding 0xFFFFFFFF is stored as IntValue(-1).
				return new IntValue((int)Convert.ToUInt32(enumValue));
			case TypeCode.SByte:
			case TypeCode.Int16:
			case TypeCode.Int32:
				return new IntValue(Convert.ToInt32(enumValue));
			case TypeCode.UInt64:
				// UInt64 enums keep their bit pattern in a LongValue. Any other type code, such as
				// a char-based enum, throws.
				return new LongValue((long)Convert.ToUInt64(enumValue));
			case TypeCode.Int64:
				return new LongValue(Convert.ToInt64(enumValue));
			default:
				throw new InvalidOperationException();
			}
		}

		public override StackValue Copy()
		{
			return new EnumValue(value);
		}
	}

	private sealed partial class ArrayElementSetter : Accessor
	{
		private int index;

		private Array array;

		public override object GetRawValue()
		{
			// Reads the array slot on each call, so later writes to that slot are seen.
			return array.GetValue(index);
		}

		public override Type GetNativeType()
		{
			return array.GetType().GetElementType();
		}

		public override StackValue Copy()
		{
			// The copy receives the same array reference and index, so it refers to the same
			// element.
			return new ArrayElementSetter(array, index);
		}
	}
}
