using System;

namespace RennoLix.KINGSTAR.Base.Api
{
	/// <summary>
	/// Structure used when setting a trigger
	/// </summary>
	public class McTriggerSource
	{
		/// <summary>
		/// Gets or sets the type of trigger source <see cref="McTriggerSourceType"/>
		/// </summary>
		public McTriggerSourceType SourceType { get; set; }
		/// <summary>
		/// Gets or sets the type of trigger <see cref="McTriggerType"/>
		/// </summary>
		public McTriggerType Type { get; set; }
		/// <summary>
		/// Gets or sets the treshold value of a PositionTrigger.
		/// </summary>
		public double Value { get; set; }
		/// <summary>
		/// Gets or sets the variable type of the source.
		/// </summary>
		public McTriggerVariableType Variable { get; set; }

		/// <summary>
		/// Address of the trigger source: handle, index and bit offset, read together with
		/// DataType.
		/// </summary>
		public ulong SourceHandle { get; set; }
		public int SourceIndex  { get; set; }
		public int SourceBitOffset { get; set; }
		public KsLogDataType DataType  { get; set; }
	}
}
