/*
 * Interop declarations for the symbol library: a protocol choice, the result codes and the server
 * address struct.
 */
using System;
using System.Runtime.InteropServices;

namespace RennoLix.KINGSTAR.OpcUa.Server
{
	public enum LLSymProtocol
	{
		symProtGDB
	}

	public enum LLSymResult
	{
		/// <summary>
		/// Values are implicit and count from 0 in declaration order, with symResOk as 0, so
		/// reordering renumbers every later code.
		/// </summary>
		symResOk,
		symResNotInited,
		symResSocketInitError,
		symResSymbolTableLoadError,
		symResInvalidHandle,
		symResInvalidParameter,
		symResSymbolNotFound,
		symResAttributeNotFound,
		symResInvalidAddress,
		symResMemReadError,
		symResInvalidBuffer,
		symResUnknownTagSize,
		symResMemWriteError,
		symResTimeoutError,
		symResInvalidVARIANT,
		symResInvalidArrayIndex,
		symResReadOnlyTag,
		symResConnectionLost,
		symResNotOk,
		symResInvalidAttributeValue,
		symResBitCommandRequired,
		symResInvalidTagSize,
		symResNotImplemented,
		symResVersionNotSupported,
		symResCommandNotSupported,
		symResAddressMismatch32vs64,
		symResMemoryAllocError,
		symResInvalidArea,
		symResInvalidWorkspace,
		symResMaxReached,
		symResBufferOverflow,
		symResUnkownCommand,
	}

	/// <summary>
	/// Layout is sequential with Unicode strings. ip is an inline fixed buffer of 60 UTF-16
	/// characters, and the fields must keep this order to match the marshalled layout.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct LLSymServerAddress
	{
		public LLSymProtocol protocol;
		public int padding;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 60)]
		public string ip;
		public UInt16 port;
		public UInt16 timeout;
	}
}
