namespace RennoLix.KINGSTAR.Base.Api {
   #region Helper classes

   /// <summary>
   /// This class encapsulates the int data type to enable passing the int
   /// variable containing the position offset by reference.
   /// </summary>
   internal class MemoryOffset {
      /// <summary>
      /// The byte position of the next parameter within the request or response zone.
      /// </summary>
      public long Offset { get; set; }

      /// <summary>
      /// The offset starts at 8 because bytes 0-7 hold the function id and the error code.
      /// </summary>
      internal MemoryOffset() {
         Offset = 8;
      }
   }
   #endregion
}
