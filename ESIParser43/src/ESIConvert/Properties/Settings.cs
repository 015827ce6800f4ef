namespace ESIConvert.Properties
{
    /// <summary>
    /// The converter's settings. UpdateProcessDataMappingResult: whether reading the converted data
    /// file refreshes each device's process data mapping result (App.config holds the same default).
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default => defaultInstance;

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"True")]
        public bool UpdateProcessDataMappingResult => ((bool)(this["UpdateProcessDataMappingResult"]));
    }
}
