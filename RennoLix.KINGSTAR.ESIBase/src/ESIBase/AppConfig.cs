/*
 * Holds one process-wide, settable switch that starts as true.
 */
namespace ESIBase
{
    public static class AppConfig
    {
        public static bool UpdateProcessDataMappingResultWhenReadingDatOrKesi { get; set; } = true;
    }
}
