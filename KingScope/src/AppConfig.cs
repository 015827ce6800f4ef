using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.Scope
{
    /// <summary>
    /// The scope's settings from App.config.
    /// </summary>
    public static class AppConfig
    {
        /// <summary>
        /// Runs without a runtime: a fake API and test channels take its place.
        /// </summary>
        public static bool SkipInitKS => AppConfigUtils.GetBool("SkipInitKS", false);

        public static int OpcuaOperationTimeoutInMs => AppConfigUtils.GetInt("OpcuaOperationTimeoutInMs", 10000);

        /// <summary>
        /// How many test channels of each type SkipInitKS fills, in this order.
        /// </summary>
        public static int DoubleCount => AppConfigUtils.GetInt("DoubleCount", 2);
        public static int Int32Count => AppConfigUtils.GetInt("Int32Count", 2);
        public static int Uint8Count => AppConfigUtils.GetInt("Uint8Count", 2);
        public static int BoolCount => AppConfigUtils.GetInt("BoolCount", 2);
    }
}
