/*
 * Exposes the axis input and output operations of the partial Api class as thin wrappers around
 * LockExecute. Each method hands LockExecute the remote method name as a literal string, the
 * shared GetNodeId delegate, a lambda that packs its parameters into an object array, a lambda
 * that turns the returned output arguments into a result, and a lambda that maps a KsError to that
 * same result type. Writes and forces use only output argument 0, which is unboxed as int and cast
 * to KsError. Reads also unbox output argument 1 as the value. No method here keeps state of its
 * own.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using Opc.Ua;
using System;
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.OpcUa.Api
{
    public partial class Api : IApi, IApiInternal
    {
        //AXIS API
        public KsReturn<uint> ReadAxisInputs(int Index) => LockExecute<KsReturn<uint>>(
            methodName: "ReadAxisInputs",
            GetNodeId: GetNodeId,
            getInputArguments: () => new object[]
            {
               Index
            },
            getOutput: (IList<object> outputArguments) => new KsReturn<uint>((KsError)(int)outputArguments[0], (uint)outputArguments[1])
            ,
            getError: (KsError ksErr) => new KsReturn<uint>(ksErr));

        /// <summary>
        /// Output argument 0 is unboxed as int and then cast to KsError, so the first returned
        /// argument must be a boxed int. Any other boxed type throws InvalidCastException inside
        /// getOutput. The lambda reads no further arguments, so extra output values are ignored.
        /// </summary>
        public KsError ForceAxisInputs(int Index, uint Value) => LockExecute<KsError>(
            methodName: "ForceAxisInputs",
            GetNodeId: GetNodeId,
            getInputArguments: () => new object[]
            {
               Index,
               Value
            },
            getOutput: (IList<object> outputArguments) => (KsError)(int)outputArguments[0]
            ,
            getError: (KsError ksErr) => ksErr);

        /// <summary>
        /// The name string is passed literally, so renaming this C# method leaves the remote method
        /// name unchanged. Output argument 1 is unboxed with (uint), which needs an exact boxed
        /// uint; a boxed int or ulong there throws rather than converting.
        /// </summary>
        public KsReturn<uint> ReadAxisCustomInput1(int Index) => LockExecute<KsReturn<uint>>(
            methodName: "ReadAxisCustomInput1",
            GetNodeId: GetNodeId,
            getInputArguments: () => new object[]
            {
               Index
            },
            getOutput: (IList<object> outputArguments) => new KsReturn<uint>((KsError)(int)outputArguments[0], (uint)outputArguments[1])
            ,
            getError: (KsError ksErr) => new KsReturn<uint>(ksErr));

        /// <summary>
        /// This mirrors ReadAxisCustomInput1 and differs only in the method name string. Changes to
        /// the shape of one reader's output mapping usually have to be repeated in the other to
        /// keep them consistent.
        /// </summary>
        public KsReturn<uint> ReadAxisCustomInput2(int Index) => LockExecute<KsReturn<uint>>(
            methodName: "ReadAxisCustomInput2",
            GetNodeId: GetNodeId,
            getInputArguments: () => new object[]
            {
               Index
            },
            getOutput: (IList<object> outputArguments) => new KsReturn<uint>((KsError)(int)outputArguments[0], (uint)outputArguments[1])
            ,
            getError: (KsError ksErr) => new KsReturn<uint>(ksErr));

        /// <summary>
        /// Value is boxed as ushort in the input array, so the array carries that exact type and
        /// not int. Widening the parameter type changes the type handed to LockExecute.
        /// </summary>
        public KsError WriteAxisControlWord(int Index, ushort Value) => LockExecute<KsError>(
            methodName: "WriteAxisControlWord",
            GetNodeId: GetNodeId,
            getInputArguments: () => new object[]
            {
               Index,
               Value
            },
            getOutput: (IList<object> outputArguments) => (KsError)(int)outputArguments[0]
            ,
            getError: (KsError ksErr) => ksErr);


        /// <summary>
        /// The input array order is Index then Value. It is positional, so swapping the two entries
        /// would pass the position where the index is expected.
        /// </summary>
        public KsError WriteAxisTargetPosition(int Index, int Value) => LockExecute<KsError>(
            methodName: "WriteAxisTargetPosition",
            GetNodeId: GetNodeId,
            getInputArguments: () => new object[]
            {
               Index,
               Value
            },
            getOutput: (IList<object> outputArguments) => (KsError)(int)outputArguments[0]
            ,
            getError: (KsError ksErr) => ksErr);


        /// <summary>
        /// Like the other writers, success and failure both come back as a plain KsError. getError
        /// returns the code unchanged, so errors raised before the remote call and errors reported
        /// by it look the same to the caller.
        /// </summary>
        public KsError WriteAxisTargetVelocity(int Index, int Value) => LockExecute<KsError>(
            methodName: "WriteAxisTargetVelocity",
            GetNodeId: GetNodeId,
            getInputArguments: () => new object[]
            {
               Index,
               Value
            },
            getOutput: (IList<object> outputArguments) => (KsError)(int)outputArguments[0]
            ,
            getError: (KsError ksErr) => ksErr);


        /// <summary>
        /// Torque is boxed as short, a signed 16-bit value in the range -32768 to 32767. Larger
        /// values must be clamped by the caller before the call, since the parameter type cannot
        /// hold them.
        /// </summary>
        public KsError WriteAxisTargetTorque(int Index, short Value) => LockExecute<KsError>(
            methodName: "WriteAxisTargetTorque",
            GetNodeId: GetNodeId,
            getInputArguments: () => new object[]
            {
               Index,
               Value
            },
            getOutput: (IList<object> outputArguments) => (KsError)(int)outputArguments[0]
            ,
            getError: (KsError ksErr) => ksErr);


        /// <summary>
        /// This has the same argument layout as WriteAxisTargetTorque, a short boxed after Index.
        /// Only the method name string selects which remote operation runs.
        /// </summary>
        public KsError WriteAxisTorqueOffset(int Index, short Value) => LockExecute<KsError>(
            methodName: "WriteAxisTorqueOffset",
            GetNodeId: GetNodeId,
            getInputArguments: () => new object[]
            {
               Index,
               Value
            },
            getOutput: (IList<object> outputArguments) => (KsError)(int)outputArguments[0]
            ,
            getError: (KsError ksErr) => ksErr);


        /// <summary>
        /// Value stays a short, so a maximum above 32767 cannot be passed through this wrapper
        /// without changing the parameter type.
        /// </summary>
        public KsError WriteAxisMaxTorque(int Index, short Value) => LockExecute<KsError>(
            methodName: "WriteAxisMaxTorque",
            GetNodeId: GetNodeId,
            getInputArguments: () => new object[]
            {
               Index,
               Value
            },
            getOutput: (IList<object> outputArguments) => (KsError)(int)outputArguments[0]
            ,
            getError: (KsError ksErr) => ksErr);

        /// <summary>
        /// Like the torque writers this boxes a short. A negative value is passed on unchanged,
        /// because nothing here checks its sign.
        /// </summary>
        public KsError WriteAxisMaxCurrent(int Index, short Value) => LockExecute<KsError>(
            methodName: "WriteAxisMaxCurrent",
            GetNodeId: GetNodeId,
            getInputArguments: () => new object[]
            {
               Index,
               Value
            },
            getOutput: (IList<object> outputArguments) => (KsError)(int)outputArguments[0]
            ,
            getError: (KsError ksErr) => ksErr);

        /// <summary>
        /// Value is boxed as ushort, matching WriteAxisControlWord. The two differ only in the name
        /// string handed to LockExecute.
        /// </summary>
        public KsError WriteAxisTouchProbeControl(int Index, ushort Value) => LockExecute<KsError>(
            methodName: "WriteAxisTouchProbeControl",
            GetNodeId: GetNodeId,
            getInputArguments: () => new object[]
            {
               Index,
               Value
            },
            getOutput: (IList<object> outputArguments) => (KsError)(int)outputArguments[0]
            ,
            getError: (KsError ksErr) => ksErr);

        /// <summary>
        /// Value is a single byte, 0 to 255, boxed as byte. Any range check on its meaning is left
        /// to whatever handles the named method.
        /// </summary>
        public KsError WriteAxisMop(int Index, byte Value) => LockExecute<KsError>(
            methodName: "WriteAxisMop",
            GetNodeId: GetNodeId,
            getInputArguments: () => new object[]
            {
               Index,
               Value
            },
            getOutput: (IList<object> outputArguments) => (KsError)(int)outputArguments[0]
            ,
            getError: (KsError ksErr) => ksErr);

        /// <summary>
        /// This has the same result shape as ReadAxisInputs: a KsReturn built from the error in
        /// argument 0 and the uint in argument 1. On failure getError builds a KsReturn from the
        /// error code alone.
        /// </summary>
        public KsReturn<uint> ReadAxisOutputs(int Index) => LockExecute<KsReturn<uint>>(
            methodName: "ReadAxisOutputs",
            GetNodeId: GetNodeId,
            getInputArguments: () => new object[]
            {
               Index
            },
            getOutput: (IList<object> outputArguments) => new KsReturn<uint>((KsError)(int)outputArguments[0], (uint)outputArguments[1])
            ,
            getError: (KsError ksErr) => new KsReturn<uint>(ksErr));

        /// <summary>
        /// This is the whole-word counterpart of the bit, byte, word and dword output writers
        /// further down. It takes no offset, only Index and a uint Value.
        /// </summary>
        public KsError WriteAxisOutputs(int Index, uint Value) => LockExecute<KsError>(
            methodName: "WriteAxisOutputs",
            GetNodeId: GetNodeId,
            getInputArguments: () => new object[]
            {
               Index,
               Value
            },
            getOutput: (IList<object> outputArguments) => (KsError)(int)outputArguments[0]
            ,
            getError: (KsError ksErr) => ksErr);

        /// <summary>
        /// Value is a signed int boxed after Index. A negative value is not filtered here and
        /// reaches LockExecute as is.
        /// </summary>
        public KsError WriteAxisProfileVelocity(int Index, int Value) => LockExecute<KsError>(
            methodName: "WriteAxisProfileVelocity",
            GetNodeId: GetNodeId,
            getInputArguments: () => new object[]
            {
               Index,
               Value
            },
            getOutput: (IList<object> outputArguments) => (KsError)(int)outputArguments[0]
            ,
            getError: (KsError ksErr) => ksErr);

        /// <summary>
        /// This has the same layout as WriteAxisProfileVelocity: two boxed ints, Index first. Only
        /// the method name string differs.
        /// </summary>
        public KsError WriteAxisProfileAcceleration(int Index, int Value) => LockExecute<KsError>(
            methodName: "WriteAxisProfileAcceleration",
            GetNodeId: GetNodeId,
            getInputArguments: () => new object[]
            {
               Index,
               Value
            },
            getOutput: (IList<object> outputArguments) => (KsError)(int)outputArguments[0]
            ,
            getError: (KsError ksErr) => ksErr);

        /// <summary>
        /// This matches WriteAxisProfileAcceleration argument for argument. The result is just the
        /// KsError from output argument 0.
        /// </summary>
        public KsError WriteAxisProfileDeceleration(int Index, int Value) => LockExecute<KsError>(
            methodName: "WriteAxisProfileDeceleration",
            GetNodeId: GetNodeId,
            getInputArguments: () => new object[]
            {
               Index,
               Value
            },
            getOutput: (IList<object> outputArguments) => (KsError)(int)outputArguments[0]
            ,
            getError: (KsError ksErr) => ksErr);

        /// <summary>
        /// A uint is boxed after Index, the same as WriteAxisOutputs. Only the method name string
        /// selects the target.
        /// </summary>
        public KsError WriteAxisCustomOutput1(int Index, uint Value) => LockExecute<KsError>(
            methodName: "WriteAxisCustomOutput1",
            GetNodeId: GetNodeId,
            getInputArguments: () => new object[]
            {
               Index,
               Value
            },
            getOutput: (IList<object> outputArguments) => (KsError)(int)outputArguments[0]
            ,
            getError: (KsError ksErr) => ksErr);

        /// <summary>
        /// This is identical to WriteAxisCustomOutput1 apart from the method name string.
        /// </summary>
        public KsError WriteAxisCustomOutput2(int Index, uint Value) => LockExecute<KsError>(
            methodName: "WriteAxisCustomOutput2",
            GetNodeId: GetNodeId,
            getInputArguments: () => new object[]
            {
               Index,
               Value
            },
            getOutput: (IList<object> outputArguments) => (KsError)(int)outputArguments[0]
            ,
            getError: (KsError ksErr) => ksErr);

        /// <summary>
        /// There are three inputs in the order Index, BitOffset, Value, with Value boxed as bool.
        /// Nothing here bounds BitOffset, so an out-of-range offset reaches LockExecute unchanged.
        /// </summary>
        public KsError WriteAxisOutputBit(int Index, int BitOffset, bool Value) => LockExecute<KsError>(
            methodName: "WriteAxisOutputBit",
            GetNodeId: GetNodeId,
            getInputArguments: () => new object[]
            {
               Index,
               BitOffset,
               Value
            },
            getOutput: (IList<object> outputArguments) => (KsError)(int)outputArguments[0]
            ,
            getError: (KsError ksErr) => ksErr);

        /// <summary>
        /// The offset comes second and the byte third. Reordering them in the array would misplace
        /// arguments even though both sit in an object[].
        /// </summary>
        public KsError WriteAxisOutputByte(int Index, int ByteOffset, byte Value) => LockExecute<KsError>(
            methodName: "WriteAxisOutputByte",
            GetNodeId: GetNodeId,
            getInputArguments: () => new object[]
            {
               Index,
               ByteOffset,
               Value
            },
            getOutput: (IList<object> outputArguments) => (KsError)(int)outputArguments[0]
            ,
            getError: (KsError ksErr) => ksErr);


        /// <summary>
        /// The offset here is named ByteOffset even though it writes a ushort. Value is boxed as
        /// ushort, so the third array slot carries a 16-bit unsigned value.
        /// </summary>
        public KsError WriteAxisOutputWord(int Index, int ByteOffset, ushort Value) => LockExecute<KsError>(
            methodName: "WriteAxisOutputWord",
            GetNodeId: GetNodeId,
            getInputArguments: () => new object[]
            {
               Index,
               ByteOffset,
               Value
            },
            getOutput: (IList<object> outputArguments) => (KsError)(int)outputArguments[0]
            ,
            getError: (KsError ksErr) => ksErr);

        /// <summary>
        /// This has the same layout as WriteAxisOutputWord, but the third slot holds a boxed uint.
        /// </summary>
        public KsError WriteAxisOutputDWord(int Index, int ByteOffset, uint Value) => LockExecute<KsError>(
            methodName: "WriteAxisOutputDWord",
            GetNodeId: GetNodeId,
            getInputArguments: () => new object[]
            {
               Index,
               ByteOffset,
               Value
            },
            getOutput: (IList<object> outputArguments) => (KsError)(int)outputArguments[0]
            ,
            getError: (KsError ksErr) => ksErr);

        /// <summary>
        /// The output is unboxed with (bool), so argument 1 must be a boxed bool or getOutput
        /// throws. Example: a returned error code of 0 with true yields new
        /// KsReturn&lt;bool&gt;((KsError)0, true).
        /// </summary>
        public KsReturn<bool> ReadAxisOutputBit(int Index, int BitOffset) => LockExecute<KsReturn<bool>>(
            methodName: "ReadAxisOutputBit",
            GetNodeId: GetNodeId,
            getInputArguments: () => new object[]
            {
               Index,
               BitOffset
            },
            getOutput: (IList<object> outputArguments) => new KsReturn<bool>((KsError)(int)outputArguments[0], (bool)outputArguments[1])
            ,
            getError: (KsError ksErr) => new KsReturn<bool>(ksErr));

        /// <summary>
        /// (byte)outputArguments[1] is an unboxing cast, not a numeric conversion. A byte value
        /// returned boxed as int would throw InvalidCastException instead of narrowing.
        /// </summary>
        public KsReturn<byte> ReadAxisOutputByte(int Index, int ByteOffset) => LockExecute<KsReturn<byte>>(
            methodName: "ReadAxisOutputByte",
            GetNodeId: GetNodeId,
            getInputArguments: () => new object[]
            {
               Index,
               ByteOffset
            },
            getOutput: (IList<object> outputArguments) => new KsReturn<byte>((KsError)(int)outputArguments[0], (byte)outputArguments[1])
            ,
            getError: (KsError ksErr) => new KsReturn<byte>(ksErr));

        /// <summary>
        /// Argument 1 must be boxed as ushort. The KsError still comes from argument 0 through the
        /// int cast used everywhere in this file.
        /// </summary>
        public KsReturn<ushort> ReadAxisOutputWord(int Index, int ByteOffset) => LockExecute<KsReturn<ushort>>(
            methodName: "ReadAxisOutputWord",
            GetNodeId: GetNodeId,
            getInputArguments: () => new object[]
            {
               Index,
               ByteOffset
            },
            getOutput: (IList<object> outputArguments) => new KsReturn<ushort>((KsError)(int)outputArguments[0], (ushort)outputArguments[1])
            ,
            getError: (KsError ksErr) => new KsReturn<ushort>(ksErr));

        /// <summary>
        /// This has the same result type as ReadAxisOutputs, but it passes ByteOffset as a second
        /// input after Index.
        /// </summary>
        public KsReturn<uint> ReadAxisOutputDWord(int Index, int ByteOffset) => LockExecute<KsReturn<uint>>(
            methodName: "ReadAxisOutputDWord",
            GetNodeId: GetNodeId,
            getInputArguments: () => new object[]
            {
               Index,
               ByteOffset
            },
            getOutput: (IList<object> outputArguments) => new KsReturn<uint>((KsError)(int)outputArguments[0], (uint)outputArguments[1])
            ,
            getError: (KsError ksErr) => new KsReturn<uint>(ksErr));

        /// <summary>
        /// This pairs with WriteAxisOutputBit but uses the force name. The array order Index,
        /// BitOffset, Value must match the remote input list.
        /// </summary>
        public KsError ForceAxisInputBit(int Index, int BitOffset, bool Value) => LockExecute<KsError>(
            methodName: "ForceAxisInputBit",
            GetNodeId: GetNodeId,
            getInputArguments: () => new object[]
            {
               Index,
               BitOffset,
               Value
            },
            getOutput: (IList<object> outputArguments) => (KsError)(int)outputArguments[0]
            ,
            getError: (KsError ksErr) => ksErr);

        /// <summary>
        /// The byte-sized force takes its offset as an int and its Value as a byte. The result is
        /// only the KsError in output argument 0.
        /// </summary>
        public KsError ForceAxisInputByte(int Index, int ByteOffset, byte Value) => LockExecute<KsError>(
            methodName: "ForceAxisInputByte",
            GetNodeId: GetNodeId,
            getInputArguments: () => new object[]
            {
               Index,
               ByteOffset,
               Value
            },
            getOutput: (IList<object> outputArguments) => (KsError)(int)outputArguments[0]
            ,
            getError: (KsError ksErr) => ksErr);

        /// <summary>
        /// The Value is boxed as ushort at ByteOffset. Unlike the output side, this file has no
        /// DWord force wrapper, so a 32-bit force goes through ForceAxisInputs, which takes no
        /// offset.
        /// </summary>
        public KsError ForceAxisInputWord(int Index, int ByteOffset, ushort Value) => LockExecute<KsError>(
            methodName: "ForceAxisInputWord",
            GetNodeId: GetNodeId,
            getInputArguments: () => new object[]
            {
               Index,
               ByteOffset,
               Value
            },
            getOutput: (IList<object> outputArguments) => (KsError)(int)outputArguments[0]
            ,
            getError: (KsError ksErr) => ksErr);
    }
}
