/*
 * Value classes for the interpreter: each wraps a 64-bit integer, a double or a boolean and
 * converts it to other numeric forms on request. The static helpers read both operands through the
 * As… converters, compute a result, and store status bits in the result's tag through SetTag, or
 * return them in an IntValue for comparisons. Bit 1 of an operand's tag switches comparison,
 * division and conversion to unsigned handling. BarrierWrapper forwards to an inner value and
 * places a full memory barrier after each read and before each write.
 */
using System;

public partial class DynamicInvoker { 
	private sealed partial class Int64Value : NumericValue2 { 
	
		/// <summary>
		/// Computes NOR as the AND of both complements; tag bit 8 marks a zero result, and bit 16
		/// marks a nonzero result whose top bit is set.
		/// </summary>
		public static NumericValue BitwiseNor(NumericValue left, NumericValue right) {
			ulong result = ~left.AsUInt64() & ~right.AsUInt64();
			Int64Value value = new Int64Value((long)result);
			int flags = 0;
			if (result == 0UL) {
				flags |= 8;
			} else if ((result >> 63) != 0UL) {
				flags |= 16;
			}
			value.SetTag(flags);
			return value;
		}
		
		/// <summary>
		/// Only the right operand's tag bit 1 picks unsigned over signed order. Bit 8 means equal
		/// and bit 16 means less. Greater leaves 0, so with 1 and -1 the signed path gives 0, while
		/// the unsigned path sees 0xFFFFFFFFFFFFFFFF and sets 16.
		/// </summary>
		public static NumericValue Compare(NumericValue left, NumericValue right) {
			int flags = 0;
			if ((right.GetTag() & 1) != 0) {
				ulong leftValue = left.AsUInt64();
				ulong rightValue = right.AsUInt64();
				if (leftValue == rightValue) {
					flags |= 8;
				} else if (leftValue < rightValue) {
					flags |= 16;
				}
			} else {
				long leftValue = left.AsInt64();
				long rightValue = right.AsInt64();
				if (leftValue == rightValue) {
					flags |= 8;
				} else if (leftValue < rightValue) {
					flags |= 16;
				}
			}
			return new IntValue(flags);
		}
		
		public override System.Object GetObject() {
			return longValue;
		}
		
		/// <summary>
		/// Computes NAND (~a | ~b) and tags the result with the same zero and top-bit rules as
		/// BitwiseNor.
		/// </summary>
		public static NumericValue BitwiseNand(NumericValue left, NumericValue right) {
			ulong result = ~left.AsUInt64() | ~right.AsUInt64();
			Int64Value value = new Int64Value((long)result);
			int flags = 0;
			if (result == 0UL) {
				flags |= 8;
			} else if ((result >> 63) != 0UL) {
				flags |= 16;
			}
			value.SetTag(flags);
			return value;
		}
		
		/// <summary>
		/// Unlike DoubleValue.Clone, this copy also carries over the tag bits.
		/// </summary>
		public override NumericValue Clone() {
			Int64Value copy = new Int64Value(longValue);
			copy.SetTag(GetTag());
			return copy;
		}
		
		/// <summary>
		/// Conversion to float rounds large values, so 16777217 comes back as 16777216.
		/// </summary>
		public override float AsSingle() {
			return longValue;
		}
		
		public override ulong AsUInt64() {
			return (ulong)longValue;
		}
		
		public override short AsInt16() {
			return (short)longValue;
		}
		
		public override uint AsUInt32() {
			return (uint)longValue;
		}
		
		public override sbyte AsSByte() {
			return (sbyte)longValue;
		}
		
		/// <summary>
		/// The sum wraps modulo 2^64. Both status tests look at bit 31 only.
		/// </summary>
		public static NumericValue Add(NumericValue left, NumericValue right) {
			ulong leftValue = left.AsUInt64();
			ulong rightValue = right.AsUInt64();
			ulong sum = leftValue + rightValue;
			Int64Value result = new Int64Value((long)sum);
			int flags = 0;
			// Bit 32 is set when bit 31 of the sum differs from bit 31 of both operands. For
			// example, 0x7FFFFFFF + 1 = 0x80000000 sets it.
			if (((leftValue ^ sum) & (rightValue ^ sum) & 0x80000000UL) != 0UL) {
				flags |= 32;
			}
			// Bit 4 is set from bit 31 of left ^ ((left ^ right) & (right ^ sum)). For 0xFFFFFFFF
			// + 1 that term is 0, so left's bit 31 sets 4, while 0x7FFFFFFF + 1 leaves it clear.
			if (((leftValue ^ ((leftValue ^ rightValue) & (rightValue ^ sum))) & 0x80000000UL) != 0UL) {
				flags |= 4;
			}
			result.SetTag(flags);
			return result;
		}
		
		public override double AsDouble() {
			return longValue;
		}
		
		public static NumericValue Divide(NumericValue dividend, NumericValue divisor) {
			long quotient;
			// The divisor's tag bit 1 picks unsigned division. A zero divisor throws
			// DivideByZeroException on either path, and the result carries no tag.
			if ((divisor.GetTag() & 1) != 0) {
				ulong unsignedDividend = dividend.AsUInt64();
				ulong unsignedDivisor = divisor.AsUInt64();
				quotient = (long)(unsignedDividend / unsignedDivisor);
			} else {
				quotient = dividend.AsInt64() / divisor.AsInt64();
			}
			return new Int64Value(quotient);
		}
		
		public Int64Value(long value) {
			longValue = value;
		}
	}
	
	private sealed class DoubleValue : NumericValue2 { 
		private double doubleValue;
		
		public override byte AsByte() {
			return (byte)doubleValue;
		}
		
		/// <summary>
		/// Tag bit 1 decides how the raw 64 bits are read: all ones yields about
		/// 1.8446744073709552e19 as unsigned, but -1 as signed.
		/// </summary>
		public static NumericValue FromUInt64(NumericValue value) {
			ulong raw = value.AsUInt64();
			double result;
			if ((value.GetTag() & 1) != 0) {
				result = raw;
			} else {
				result = (long)raw;
			}
			return new DoubleValue(result);
		}
		
		/// <summary>
		/// Converts through a signed 64-bit cast, then sets bit 32 when the source lies outside the
		/// target range: (-1, 2^64) for unsigned, or roughly (-2^63, 2^63) for signed.
		/// </summary>
		public static NumericValue ToLong(NumericValue value) {
			double source = value.AsDouble();
			ulong result = (ulong)(long)source;
			int flags = 0;
			if ((value.GetTag() & 1) != 0) {
				if (!(source > -1d && source < 1.8446744073709552e+19)) {
					flags |= 32;
				}
				// When the source is at least 2^63, 2^63 is subtracted in double
				// arithmetic and added back as an unsigned constant.
				if (!(source < 9.223372036854776e+18)) {
					double shifted = source - 9.223372036854776e+18;
					result = (ulong)(long)shifted + 9223372036854775808ul;
				}
			} else {
				if (!(source > -9.223372036854778e+18 && source < 9.223372036854776e+18)) {
					flags |= 32;
				}
			}
			NumericValue longResult = new Int64Value((long)result);
			longResult.SetTag(flags);
			return longResult;
		}
		
		public override long AsInt64() {
			return (long)doubleValue;
		}
		
		public override double AsDouble() {
			return doubleValue;
		}
	
		/// <summary>
		/// Goes through UInt16 so the char takes the low 16 bits of the truncated value.
		/// </summary>
		public override char AsChar() {
			return (char)(System.UInt16)doubleValue;
		}
		
		public static NumericValue Copy(NumericValue value) {
			return new DoubleValue(value.AsDouble());
		}
		
		/// <summary>
		/// In a 32-bit process the value is truncated to int first, so it fits the pointer size.
		/// </summary>
		public override nint ToIntPtr() {
			long result;
			if (System.IntPtr.Size == 4) {
				result = (int)doubleValue;
			} else {
				result = (long)doubleValue;
			}
			return new System.IntPtr(result);
		}
		
		public override ushort AsUInt16() {
			return (ushort)doubleValue;
		}
		
		public static NumericValue Divide(NumericValue dividend, NumericValue divisor) {
			double left = dividend.AsDouble();
			double right = divisor.AsDouble();
			return new DoubleValue(left / right);
		}
		
		public override ulong AsUInt64() {
			return (System.UInt64)doubleValue;
		}
		
		/// <summary>
		/// Any nonzero value gives true, and so does NaN, because NaN is not equal to zero.
		/// </summary>
		public override bool AsBoolean() {
			return System.Convert.ToBoolean(doubleValue);
		}
	
		public static NumericValue Negate(NumericValue value) {
			return new DoubleValue(-value.AsDouble());
		}
		
		public override System.Object GetObject() {
			return doubleValue;
		}
		
		public override float AsSingle() {
			return (float)doubleValue;
		}
		
		public static NumericValue Add(NumericValue left, NumericValue right) {
			double leftValue = left.AsDouble();
			double rightValue = right.AsDouble();
			return new DoubleValue(leftValue + rightValue);
		}
		
		/// <summary>
		/// In a 32-bit process the value is truncated through uint first, so UIntPtr gets a value
		/// that fits.
		/// </summary>
		public override nuint ToUIntPtr() {
			ulong result;
			if (System.IntPtr.Size == 4) {
				result = (uint)doubleValue;
			} else {
				result = (ulong)doubleValue;
			}
			return new System.UIntPtr(result);
		}
		
		public static NumericValue Multiply(NumericValue left, NumericValue right) {
			double leftValue = left.AsDouble();
			double rightValue = right.AsDouble();
			return new DoubleValue(leftValue * rightValue);
		}
		
		public override sbyte AsSByte() {
			return (sbyte)doubleValue;
		}
		
		public override void SetObject(System.Object value) {
			doubleValue = (double)value;
		}
		
		public override int AsInt32() {
			return (int)doubleValue;
		}
		
		public override uint AsUInt32() {
			return (uint)doubleValue;
		}
		
		public override short AsInt16() {
			return (short)doubleValue;
		}
		
		/// <summary>
		/// Any comparison with NaN is false, so a NaN operand leaves flags at 0, the same as
		/// greater.
		/// </summary>
		public static NumericValue Compare(NumericValue left, NumericValue right) {
			double leftValue = left.AsDouble();
			double rightValue = right.AsDouble();
			int flags = 0;
			if (leftValue == rightValue) {
				flags |= 8;
			} else if (leftValue < rightValue) {
				flags |= 16;
			}
			return new IntValue(flags);
		}
		
		public override NumericValue Clone() {
			return new DoubleValue(doubleValue);
		}
		
		/// <summary>
		/// The remainder takes the sign of the dividend, so -7 % 3 gives -1.
		/// </summary>
		public static NumericValue Modulo(NumericValue dividend, NumericValue divisor) {
			double left = dividend.AsDouble();
			double right = divisor.AsDouble();
			return new DoubleValue(left % right);
		}
		
		public DoubleValue(double value) {
			doubleValue = value;
		}
	}
	
	private sealed partial class BoolValue : NumericValue { 
		private bool boolValue;
		
		public override System.Object GetObject() {
			return boolValue;
		}
		
		public override int AsInt32() {
			return boolValue ? 1 : 0;
		}
		
		public override void SetObject(System.Object value) {
			boolValue = System.Convert.ToBoolean(value);
		}
		
		/// <summary>
		/// Turns the boolean into an IntValue holding 1 or 0.
		/// </summary>
		public override NumericValue2 AsValueHandle() {
			return new IntValue(AsInt32());
		}
		
		public override NumericValue Clone() {
			return new BoolValue(boolValue);
		}
	}
	
	private sealed partial class BarrierWrapper : NumericValue2 { 
		/// <summary>
		/// The wrapped value. Reads take its result and then place a barrier, and writes place the
		/// barrier before storing, so the access is ordered against surrounding memory operations.
		/// </summary>
		private NumericValue innerValue;
		
		public override sbyte AsSByte() {
			sbyte result = innerValue.AsSByte();
			System.Threading.Thread.MemoryBarrier();
			return result;
		}
		
		/// <summary>
		/// IsNull and GetValueType forward without a barrier.
		/// </summary>
		public override bool IsNull() {
			return innerValue.IsNull();
		}
		
		public override void SetObject(System.Object value) {
			System.Threading.Thread.MemoryBarrier();
			innerValue.SetObject(value);
		}
		
		public override double AsDouble() {
			double result = innerValue.AsDouble();
			System.Threading.Thread.MemoryBarrier();
			return result;
		}

		public override System.Type GetValueType() {
			return innerValue.GetValueType();
		}
		
		public override int AsInt32() {
			int result = innerValue.AsInt32();
			System.Threading.Thread.MemoryBarrier();
			return result;
		}
		
		public override ulong AsUInt64() {
			ulong result = innerValue.AsUInt64();
			System.Threading.Thread.MemoryBarrier();
			return result;
		}
		
		public override long AsInt64() {
			long result = innerValue.AsInt64();
			System.Threading.Thread.MemoryBarrier();
			return result;
		}
		
		public override void SetFieldValue(System.Reflection.FieldInfo field, System.Object value) {
			System.Threading.Thread.MemoryBarrier();
			innerValue.SetFieldValue(field, value);
		}
		
		public override uint AsUInt32() {
			uint result = innerValue.AsUInt32();
			System.Threading.Thread.MemoryBarrier();
			return result;
		}
		
		public override short AsInt16() {
			short result = innerValue.AsInt16();
			System.Threading.Thread.MemoryBarrier();
			return result;
		}
		
		public override byte AsByte() {
			byte result = innerValue.AsByte();
			System.Threading.Thread.MemoryBarrier();
			return result;
		}
		
		public override System.Object GetFieldValue(System.Reflection.FieldInfo field) {
			System.Object result = innerValue.GetFieldValue(field);
			System.Threading.Thread.MemoryBarrier();
			return result;
		}
	}
}
