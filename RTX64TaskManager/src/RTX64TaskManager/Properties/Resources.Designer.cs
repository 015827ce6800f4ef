namespace RTX64TaskManager.Properties
{
    /// <summary>
    /// The strings of Resources.resx.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager =>
            resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("RTX64TaskManager.Properties.Resources", typeof(Resources).Assembly));

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string ApplicationName => ResourceManager.GetString("ApplicationName", Culture);

        internal static string ErrorLaunchingElevatedProcess => ResourceManager.GetString("ErrorLaunchingElevatedProcess", Culture);

        internal static string ErrorLaunchingRTSSProcess => ResourceManager.GetString("ErrorLaunchingRTSSProcess", Culture);

        internal static string ErrorLaunchingWindowsProcess => ResourceManager.GetString("ErrorLaunchingWindowsProcess", Culture);

        internal static string ErrorResumingThread => ResourceManager.GetString("ErrorResumingThread", Culture);

        internal static string ErrorSettingWindowsAffinityMask => ResourceManager.GetString("ErrorSettingWindowsAffinityMask", Culture);

        internal static string ErrorSettingWindowsIdealProcessor => ResourceManager.GetString("ErrorSettingWindowsIdealProcessor", Culture);

        internal static string FailedToGetMutex => ResourceManager.GetString("FailedToGetMutex", Culture);

        internal static string InvalidAffinityMask => ResourceManager.GetString("InvalidAffinityMask", Culture);

        internal static string InvalidIdealProcessor => ResourceManager.GetString("InvalidIdealProcessor", Culture);

        internal static string OpenFileDialogFilter => ResourceManager.GetString("OpenFileDialogFilter", Culture);

        internal static string PathTooLong => ResourceManager.GetString("PathTooLong", Culture);

        internal static string UnableToTerminateProcess => ResourceManager.GetString("UnableToTerminateProcess", Culture);
    }
}
