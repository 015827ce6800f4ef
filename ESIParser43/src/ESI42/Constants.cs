using System;

namespace ESI42
{
    /// <summary>
    /// Two hex prefix constants hold the same "#x" text, so code that parses or writes hex may use
    /// either one.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// String presentation of number
        /// http://php.net/manual/en/function.dechex.php
        /// </summary>
        public const string ESI_HEX_PREFIX = "#x";
        public const string HexPrefix = "#x"; // XML's prefix for hex numbers

        /// <summary>
        /// https://en.wikipedia.org/wiki/Magic_number_(programming)
        /// </summary>
        public const int NO_MAX_ENTRY_COUNT = -1;
        /// <summary>
        /// Minus one marks an object that has not been placed in any sync manager, so it is never a
        /// valid index.
        /// </summary>
        public const int NOT_ASSIGNED_TO_SM = -1;
    }
}
