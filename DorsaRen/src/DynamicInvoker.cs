/*
 * Handlers for a stack interpreter. Each handler pops its operands from valueStack with
 * RemoveFirst, hands them to a static helper on a NumericValue subclass, and adds the helper's
 * result back. Some handlers first read an inline operand from reader, such as a 32-bit token or a
 * constant, and resolve tokens through ResolveMember. Exception handling shares the field
 * pendingException: one handler rethrows it and LeaveToTarget clears it. Native buffers are
 * recorded in addresses, and memberCache and dynamicMethodCache are locked on every lookup and
 * insert.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;

public partial class DynamicInvoker
{
    private void ConvertTopToUInt16()
    {
        // Pops one value and pushes only UInt16Value.ReadUInt16 of it, so the stack depth is
        // unchanged and the popped value is not kept.
        NumericValue value = valueStack.RemoveFirst();
        valueStack.Add(UInt16Value.ReadUInt16(value));
    }

    private void ApplyBitwiseNand()
    {
        // The right operand is popped before the left, so the value pushed last becomes the
        // helper's second argument; every binary handler below keeps this order.
        NumericValue right = valueStack.RemoveFirst();
        NumericValue left = valueStack.RemoveFirst();
        valueStack.Add(IntValue.BitwiseNand(left, right));
    }

    private void PushFloatConstant()
    {
        // Reads a single-precision float from the operand stream and wraps it in a SingleValue.
        valueStack.Add(new SingleValue(reader.ReadSingle()));
    }

    private void ConvertTopToSByte()
    {
        NumericValue value = valueStack.RemoveFirst();
        valueStack.Add(SByteValue.ConvertSByteValue(value));
    }

    private void PushIntOperand()
    {
        valueStack.Add(new IntValue(reader.ReadInt32()));
    }

    private void LoadArrayElement()
    {
        // The element-type token is read from the operand stream before any pop; the array lies
        // below the index on the stack.
        Type elementType = ResolveTypeToken(reader.ReadInt32());
        NumericValue index = valueStack.RemoveFirst();
        Array array = valueStack.RemoveFirst().GetObject() as Array;
        // A null or non-array object gives ArgumentException.
        if (array == null)
            throw new ArgumentException();
        // Reads the element through Array.GetValue using the index as Int32, then passes it with
        // the resolved element type to FromObject.
        valueStack.Add(NumericValue.FromObject(array.GetValue(index.AsInt32()), elementType));
    }

    private void RethrowPending()
    {
        // With nothing pending this is InvalidOperationException; otherwise the stored exception
        // object itself is thrown.
        if (pendingException == null)
            throw new InvalidOperationException();
        throw pendingException;
    }

    private void AllocateNativeBuffer()
    {
        // The byte count comes from DD2A041C of the popped value, and the pointer is kept in
        // addresses before it is pushed.
        IntPtr buffer = Marshal.AllocHGlobal(valueStack.RemoveFirst().DD2A041C());
        addresses.Add(buffer);
        valueStack.Add(new PointerValue2(buffer));
    }

    private void ApplyPointerBitwiseOr()
    {
        NumericValue right = valueStack.RemoveFirst();
        NumericValue left = valueStack.RemoveFirst();
        valueStack.Add(PointerValue2.BitwiseOr(left, right));
    }

    private void EndFinally()
    {
        // With no pending exception the reader returns to its saved position; otherwise
        // NotifyListeners runs and the position is left alone.
        if (pendingException == null)
        {
            reader.PopToPosition();
            return;
        }
        NotifyListeners();
    }

    private void ThrowFromStack()
    {
        object value = valueStack.RemoveFirst().GetObject();
        Exception exception = value as Exception;
        // A null or any non-Exception value gives ArgumentException.
        if (exception == null)
            throw new ArgumentException();
        throw exception;
    }

    private Type ResolveTypeToken(int token)
    {
        Type type = ResolveMember(token) as Type;
        // The token must resolve to a Type; a method or field token gives
        // InvalidOperationException.
        if (type == null)
            throw new InvalidOperationException();
        return type;
    }

    private void ApplyInt64ShiftLeft()
    {
        NumericValue right = valueStack.RemoveFirst();
        NumericValue left = valueStack.RemoveFirst();
        valueStack.Add(Int64Value.ShiftLeft(left, right));
    }

    private void ApplySingleAddition()
    {
        NumericValue right = valueStack.RemoveFirst();
        NumericValue left = valueStack.RemoveFirst();
        valueStack.Add(SingleValue.Add(left, right));
    }

    private void ApplyInt64Division()
    {
        NumericValue right = valueStack.RemoveFirst();
        NumericValue left = valueStack.RemoveFirst();
        valueStack.Add(Int64Value.Divide(left, right));
    }

    private void ApplyInt64Nand()
    {
        NumericValue right = valueStack.RemoveFirst();
        NumericValue left = valueStack.RemoveFirst();
        valueStack.Add(Int64Value.BitwiseNand(left, right));
    }

    private void ApplyRelationalOperator()
    {
        NumericValue right = valueStack.RemoveFirst();
        NumericValue left = valueStack.RemoveFirst();
        valueStack.Add(BoxedObject.CompareValues(left, right));
    }

    private SignatureDecoder GetCachedSignature(int token)
    {
        // The lock spans both lookup and insertion, so two threads cannot both miss and then Add
        // the same key.
        lock (memberCache)
        {
            // Sets bit 30 of the token to form the key, for example token 0x06000001 gives key
            // 0x46000001.
            uint key = (uint)(token | 0x40000000);
            object cached;
            if (memberCache.TryGetValue(key, out cached))
                return (SignatureDecoder)cached;
            // On a miss, the raw bytes from the module are decoded once and the decoder is stored
            // for later calls.
            byte[] signature = module.ResolveSignature(token);
            SignatureDecoder decoder = new SignatureDecoder();
            decoder.DecodeSignature(signature, module);
            memberCache.Add(key, decoder);
            return decoder;
        }
    }

    private void ApplySingleModulo()
    {
        NumericValue right = valueStack.RemoveFirst();
        NumericValue left = valueStack.RemoveFirst();
        valueStack.Add(SingleValue.Modulo(left, right));
    }

    private void ApplyIntAddition()
    {
        NumericValue right = valueStack.RemoveFirst();
        NumericValue left = valueStack.RemoveFirst();
        valueStack.Add(IntValue.Add(left, right));
    }

    private void ApplyNegation()
    {
        NumericValue value = valueStack.RemoveFirst();
        valueStack.Add(PointerValue2.Negate(value));
    }

    private void PushRuntimeHandle()
    {
        // Checks Type, then MethodBase, then FieldInfo, and wraps the first matching runtime
        // handle in ObjectCopy; any other member kind, or null, throws.
        MemberInfo member = ResolveMember(reader.ReadInt32());
        Type type = member as Type;
        if (type != null)
        {
            valueStack.Add(new ObjectCopy(type.TypeHandle));
            return;
        }
        MethodBase method = member as MethodBase;
        if (method != null)
        {
            valueStack.Add(new ObjectCopy(method.MethodHandle));
            return;
        }
        FieldInfo field = member as FieldInfo;
        if (field != null)
        {
            valueStack.Add(new ObjectCopy(field.FieldHandle));
            return;
        }
        throw new InvalidOperationException();
    }

    private void ApplyInt64Remainder()
    {
        NumericValue right = valueStack.RemoveFirst();
        NumericValue left = valueStack.RemoveFirst();
        valueStack.Add(Int64Value.Remainder(left, right));
    }

    private void TruncateTopToInt()
    {
        NumericValue value = valueStack.RemoveFirst();
        valueStack.Add(IntValue.Truncate(value));
    }

    private void ApplyIntMaximum()
    {
        NumericValue right = valueStack.RemoveFirst();
        NumericValue left = valueStack.RemoveFirst();
        valueStack.Add(IntValue.Maximum(left, right));
    }

    private void CreateSizeOfMethod()
    {
        Type type = ResolveTypeToken(reader.ReadInt32());
        DynamicMethod method;
        // One DynamicMethod is built per type and reused, and it is created under the lock.
        lock (dynamicMethodCache)
        {
            if (!dynamicMethodCache.TryGetValue(type, out method))
            {
                // skipVisibility true lets the emitted sizeof name types that would otherwise be
                // inaccessible from this module.
                method = new DynamicMethod("", typeof(int), null, typeof(DynamicInvoker).Module, true);
                ILGenerator il = method.GetILGenerator();
                il.Emit(OpCodes.Sizeof, type);
                il.Emit(OpCodes.Ret);
                dynamicMethodCache.Add(type, method);
            }
        }
        // The cached method is still invoked on every call, and its boxed result is unboxed to
        // int.
        valueStack.Add(new IntValue((int)method.Invoke(null, null)));
    }

    private void LeaveToTarget()
    {
        // Reads a target key, then pushes the popped value's Int32 onto the reader's stack before
        // any buckets are popped.
        int target = reader.ReadInt32();
        reader.PushValue(valueStack.RemoveFirst().AsInt32());
        List<int> sizes = new List<int>();
        // Pops buckets while their key is below target, collecting the size of each record whose
        // flag is 2.
        while (connection.StackCount() != 0 && target > connection.PeekBucket().GetKey())
        {
            List<BucketItem> records = connection.PopBucket().GetRecords();
            for (int i = 0; i < records.Count; i++)
            {
                BucketItem item = records[i];
                if (item.GetFlag() == 2)
                    sizes.Add(item.GetSize());
            }
        }
        // Pushes the sizes in reverse, so the first one collected ends on top; for example sizes
        // [4, 8] push 8 then 4.
        for (int i = sizes.Count; i > 0; i--)
            reader.PushValue(sizes[i - 1]);
        // Clears the pending exception and trims the stack before jumping back through
        // PopToPosition.
        pendingException = null;
        valueStack.TrimToCapacity();
        reader.PopToPosition();
    }

    /// <summary>
    /// Holds an sbyte; the unsigned views reinterpret negatives, for example -1 gives 65535 from
    /// AsUInt16, 255 from AsByte and 4294967295 from AsUInt32.
    /// </summary>
    private sealed class SByteValue : NumericValue
    {
        public SByteValue(sbyte value)
        {
            this.value = value;
        }

        public override ushort AsUInt16()
        {
            return (ushort)value;
        }

        public override short AsInt16()
        {
            return value;
        }

        public static NumericValue ConvertSByteValue(NumericValue source)
        {
            // The source is read as UInt64, and only the low 8 bits are kept as a signed value in
            // an IntValue, not an SByteValue.
            ulong raw = source.AsUInt64();
            // Tag 32 marks a raw value above 127; for example raw 200 becomes -56 with tag 32, and
            // raw 5 stays 5 with tag 0.
            int tag = raw > 127 ? 32 : 0;
            NumericValue result = new IntValue((sbyte)raw);
            result.SetTag(tag);
            return result;
        }

        public override NumericValue Clone()
        {
            return new SByteValue(value);
        }

        public override NumericValue2 AsValueHandle()
        {
            // Widens to IntValue so the handle carries a 32-bit value.
            return new IntValue(AsInt32());
        }

        public override int AsInt32()
        {
            return value;
        }

        public override void SetObject(object obj)
        {
            // Convert.ToSByte throws OverflowException outside -128..127 and fails on values that
            // cannot be converted.
            value = Convert.ToSByte(obj);
        }

        public override Type GetValueType()
        {
            return typeof(sbyte);
        }

        public override sbyte AsSByte()
        {
            return value;
        }

        public override object GetObject()
        {
            return value;
        }

        public override byte AsByte()
        {
            return (byte)value;
        }

        public override uint AsUInt32()
        {
            return (uint)value;
        }

        private sbyte value;
    }

    private sealed partial class CharValue : NumericValue
    {
        public override object GetObject()
        {
            // Returns the char boxed, so callers see a char rather than its numeric code.
            return charValue;
        }

        public override NumericValue2 AsValueHandle()
        {
            return new IntValue(AsInt32());
        }

        private char charValue;
    }
}
