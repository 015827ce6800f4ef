using System;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.API {
   /// <summary>
   /// This type is used in the KsApi call SetTrigger.
   /// </summary>
   public class McTriggerSource {
      /// <summary>
      /// The type of the trigger source. On axes the source will always be "Axis".
      /// </summary>
      public McTriggerSourceType SourceType { get; set; }

      /// <summary>
      /// The trigger type defines which kind of events are counted to generate an internal trigger signal. 
      /// When the number of events configured with TriggerCount is reached, a recording will be stopped. 
      /// Valid trigger types for axes are OpenSwitch, CloseSwitch, NegativeLimit, PositiveLimit, InSync and Range. 
      /// Range defines a range of allowed motion status and mask bit values within the specified digital status (DSstat) word. 
      /// OpenSwitch, CloseSwitch, NegativeLimit, PositiveLimit and InSync are trigger types, that use a specific predefined 
      /// mask within the specified digital status (DSstat) word. With Range, the user can freely select a range of values and/or a bitmask on the
      /// digital status (DSstat) word. Events of the configured trigger type which do not match the configured bitmask and range will simply be ignored.
      /// </summary>
      public McTriggerType Type { get; set; }

      /// <summary>
      /// Specifies the value to compare with the Range type status bits defined in Type. 
      /// This value must only be configured when Type is configured as Range.
      /// </summary>
      public Double Value { get; set; }
      /// <summary>
      /// The field's meaning is not defined by any code shown. It is sent as 8 bytes in the trigger
      /// request.
      /// </summary>
      public UInt64 SourceHandle { get; set; }
      /// <summary>
      /// Sent as 4 bytes in the trigger request.
      /// </summary>
      public Int32 SourceIndex { get; set; }
      /// <summary>
      /// Sent as 4 bytes in the trigger request.
      /// </summary>
      public Int32 SourceBitOffset { get; set; }
      /// <summary>
      /// Sent as a 4-byte Int32 in the trigger request.
      /// </summary>
      public KsLogDataType DataType { get; set; }

      /// <summary>
      /// reserved
      /// </summary>
      public McTriggerVariableType Variable { get; set; }
   }
}
