/*
 * Plain data record for one log channel: its source, index, variable, offset and data type.
 */
using System;
using RennoLix.KINGSTAR.API;

namespace RennoLix.KINGSTAR.API
{
    public class MC_LogChannel
    {
        public MC_LogSource Source;
        public int Index;
        public MC_LogVariable Variable;
        public int Offset;
        public MC_LogDataType DataType;
    }
}
