/*
 * Holds a tag pointer together with its name and OPC UA built-in type.
 */
using System;
using Opc.Ua;

namespace RennoLix.KINGSTAR.OpcUa.Server
{
	public class LLSymbolVariable
	{
		public IntPtr Tag { get; set; }
		public string Name { get; set; }
		public BuiltInType Type { get; set; }
	}
}
