namespace RTX64TaskManager.Properties
{
    /// <summary>
    /// The user's settings: window options, column layout and order, refresh rate, and the recent
    /// launches. Each default is the DefaultSettingValue below (App.config holds the same values).
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default => defaultInstance;

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"False")]
        public bool AlwaysOnTop
        {
            get => ((bool)(this["AlwaysOnTop"]));
            set => this["AlwaysOnTop"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"1")]
        public int TaskNameColumnNumber
        {
            get => ((int)(this["TaskNameColumnNumber"]));
            set => this["TaskNameColumnNumber"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"2")]
        public int StatusColumnNumber
        {
            get => ((int)(this["StatusColumnNumber"]));
            set => this["StatusColumnNumber"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"3")]
        public int CpuColumnNumber
        {
            get => ((int)(this["CpuColumnNumber"]));
            set => this["CpuColumnNumber"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"4")]
        public int IdealColumnNumber
        {
            get => ((int)(this["IdealColumnNumber"]));
            set => this["IdealColumnNumber"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"5")]
        public int AffinityColumnNumber
        {
            get => ((int)(this["AffinityColumnNumber"]));
            set => this["AffinityColumnNumber"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"6")]
        public int PIDColumnNumber
        {
            get => ((int)(this["PIDColumnNumber"]));
            set => this["PIDColumnNumber"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"7")]
        public int AutoColumnNumber
        {
            get => ((int)(this["AutoColumnNumber"]));
            set => this["AutoColumnNumber"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"8")]
        public int TaskParametersColumnNumber
        {
            get => ((int)(this["TaskParametersColumnNumber"]));
            set => this["TaskParametersColumnNumber"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"Auto")]
        public string TaskNameColumnWidth
        {
            get => ((string)(this["TaskNameColumnWidth"]));
            set => this["TaskNameColumnWidth"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"Auto")]
        public string StatusColumnWidth
        {
            get => ((string)(this["StatusColumnWidth"]));
            set => this["StatusColumnWidth"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"Auto")]
        public string CpuColumnWidth
        {
            get => ((string)(this["CpuColumnWidth"]));
            set => this["CpuColumnWidth"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"Auto")]
        public string IdealColumnWidth
        {
            get => ((string)(this["IdealColumnWidth"]));
            set => this["IdealColumnWidth"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"Auto")]
        public string AffinityColumnWidth
        {
            get => ((string)(this["AffinityColumnWidth"]));
            set => this["AffinityColumnWidth"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"Auto")]
        public string PIDColumnWidth
        {
            get => ((string)(this["PIDColumnWidth"]));
            set => this["PIDColumnWidth"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"Auto")]
        public string AutoColumnWidth
        {
            get => ((string)(this["AutoColumnWidth"]));
            set => this["AutoColumnWidth"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"True")]
        public bool CpuVisibility
        {
            get => ((bool)(this["CpuVisibility"]));
            set => this["CpuVisibility"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"True")]
        public bool AfinityVisibility
        {
            get => ((bool)(this["AfinityVisibility"]));
            set => this["AfinityVisibility"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"True")]
        public bool PidVisibility
        {
            get => ((bool)(this["PidVisibility"]));
            set => this["PidVisibility"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"True")]
        public bool ScheduledVisibility
        {
            get => ((bool)(this["ScheduledVisibility"]));
            set => this["ScheduledVisibility"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"False")]
        public bool RefreshRateHigh
        {
            get => ((bool)(this["RefreshRateHigh"]));
            set => this["RefreshRateHigh"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"True")]
        public bool RefreshRateMedium
        {
            get => ((bool)(this["RefreshRateMedium"]));
            set => this["RefreshRateMedium"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"False")]
        public bool RefreshRateLow
        {
            get => ((bool)(this["RefreshRateLow"]));
            set => this["RefreshRateLow"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"False")]
        public bool RefreshRatePause
        {
            get => ((bool)(this["RefreshRatePause"]));
            set => this["RefreshRatePause"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"<?xml version=""1.0"" encoding=""utf-16""?>
<ArrayOfString xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" />")]
        public global::System.Collections.Specialized.StringCollection ColumnSortOrder
        {
            get => ((global::System.Collections.Specialized.StringCollection)(this["ColumnSortOrder"]));
            set => this["ColumnSortOrder"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::System.Collections.Specialized.StringCollection UsersLaunchedItems
        {
            get => ((global::System.Collections.Specialized.StringCollection)(this["UsersLaunchedItems"]));
            set => this["UsersLaunchedItems"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"")]
        public string LastVisitedDirectory
        {
            get => ((string)(this["LastVisitedDirectory"]));
            set => this["LastVisitedDirectory"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"1024")]
        public int TaskManagerMinimumSize
        {
            get => ((int)(this["TaskManagerMinimumSize"]));
            set => this["TaskManagerMinimumSize"] = value;
        }
    }
}
