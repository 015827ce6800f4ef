using System;

namespace RennoLix.KINGSTAR.Base.Api
{
	/// <summary>
	/// Structure holding user file variable details.
	/// </summary>
	public class UserVariable
	{
		/// <summary>
		/// Gets or sets the Id of the user variable.
		/// </summary>
		public UInt64 Id { get; set; }
		/// <summary>
		/// Gets the user variable index value in the user file <see cref="APIExtCore.VarGetInfoCt"/>
		/// </summary>
		public int Index { get { return (int)Id; } }
		/// <summary>
		/// Gets the name of the user variable
		/// </summary>
		public string Name { get; set; }
		/// <summary>
		/// Gets the data type of the user variable <see cref="KsLogDataType"/>
		/// </summary>
		public KsLogDataType Type { get; set; }
		/// <summary>
		/// Gets the offset of the variable in the user file memory
		/// </summary>
		internal int Offset { get; set; }
		/// <summary>
		///Gets the reference to the user file memory to handle Read/Write to the user variable in the memory
		/// </summary>
		internal System.IO.Stream Memory { get; set; }
		/// <summary>
		/// Gets the user variable parent Id.
		/// </summary>
		internal UInt64 ParentId { get; set; }

	}
}
