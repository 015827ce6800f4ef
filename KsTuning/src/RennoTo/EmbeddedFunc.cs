/*
 * Names of three embedded functions as string constants, each value equal to its field name.
 */
namespace KsTuning.RennoTo
{
    public class EmbeddedFunc
    {
        public const string KsInitialize = "KsInitialize";
        public const string KsConfigureModule = "KsConfigureModule";
        public const string ksConfigureAxis = "ksConfigureAxis";
    }
}
