namespace ESIParser43
{
    public static class Constants
    {
        /// <summary>
        /// String presentation of number
        /// http://php.net/manual/en/function.dechex.php
        /// </summary>
        public const string ESI_HEX_PREFIX = "#x";

        #region Magic numbers
        // https://en.wikipedia.org/wiki/Magic_number_(programming)
        public const int NO_MAX_ENTRY_COUNT = 0;
        /// <summary>
        /// NO_MAX_ENTRY_COUNT is zero here but minus one in the converter's constants, so the two
        /// cannot be swapped for one another.
        /// </summary>
        public const int NO_SM = -1; // there is no such a sync manager, no range check for this SM
        #endregion
        #region Def values
        public const int NOT_ASSIGNED_TO_SM = -1;
        #endregion
    }
}
