/*
 * Defines an int-backed enum that gives each named topic a fixed integer value; the code here only
 * declares these values and does no lookup or conversion. Most members fall between 4001001 and
 * 4001089 and are not listed in numeric order. Four pet_ members use a separate small range, 1000
 * to 1003.
 */
namespace RennoLix.RTX64.Utility 
{
   
    /// <summary>
    /// Every value is explicit, so reordering or inserting members does not shift existing values,
    /// but editing a number changes what a stored integer maps to. Some numbers have no member,
    /// such as 4001011, 4001012, 4001044 and 4001084 to 4001086, so Enum.IsDefined returns false
    /// for them after a cast.
    /// </summary>
    public enum HelpTopic 
    {
        /// <summary>
        /// MAX equals the highest value in the 4001xxx range and shares it with
        /// control_panel_force_stop, so the two compare equal and converting 4001089 to a name may
        /// return either. A new member above 4001089 would exceed MAX unless MAX is raised too.
        /// </summary>
        MAX = 4001089,
        /// <summary>
        /// This member is listed first but its value, 4001083, is near the top of the range, so
        /// list position says nothing about numeric order.
        /// </summary>
        control_panel_home = 4001083,
        sdk_welcome_screen = 4001001,
        control_panel_subsystem = 4001002,
        control_panel_system_behavior = 4001003,
        control_panel_memory_allocation = 4001004,
        control_panel_monitoring = 4001005,
        control_panel_watchdog = 4001006,
        control_panel_exception = 4001007,
        control_panel_power_management = 4001008,
        control_panel_search_path = 4001009,
        control_panel_control_network = 4001010,
        control_panel_manage_interfaces = 4001013,
        control_panel_application_output = 4001080,
        control_panel_debugger_config = 4001081,
        activation_configuration_utility = 4001014,
        latency_view_utility = 4001015,
        monitor_utility = 4001016,
        server_utility = 4001017,
        task_manager_utility = 4001018,
        system_tray_application = 4001019,
        tracealyzer_tool = 4001020,
        visual_studio_project_wizard_rtss = 4001021,
        visual_studio_project_wizard_rtdll = 4001022,
        visual_studio_project_wizard_general = 4001023,
        help_top_level = 4001024,
        windows_device_manager = 4001025,
        core__Welcome = 4001026,
        core__UserInterface = 4001027,
        core__CreatingAndLoadingTraces = 4001028,
        core__UserEventIntroduction = 4001030,
        core__IntervalStateIntroduction = 4001031,
        core__SchedulingIntensity = 4001032,
        core__CpuLoadGraph = 4001033,
        core__EventIntensityGraph = 4001034,
        core__EventLog = 4001035,
        core__IntervalStateViews = 4001036,
        core__TraceView = 4001038,
        core__UserEventSignal = 4001039,
        core__TraceView_Vertical = 4001040,
        core__ViewPortOverview = 4001041,
        core__ActorOverview = 4001042,
        core__AllViews = 4001043,
        core__Bookmarks = 4001045,
        core__ExportActorData = 4001046,
        core__Filter = 4001047,
        core__Finder = 4001048,
        core__InstanceDetails = 4001049,
        core__IntervalInstances = 4001050,
        core__KeyboardMapping = 4001051,
        core__NavigationBar = 4001052,
        core__KernelObjectList = 4001053,
        core__PerformedEvents = 4001054,
        core__SelectionDetails = 4001055,
        core__TraceOverview = 4001056,
        core__SettingsDialog = 4001057,
        core__DockingSettings = 4001058,
        core__GeneralSettings = 4001059,
        core__GlobalSettings = 4001060,
        core__NavigationBarSettings = 4001061,
        core__PerformanceSettings = 4001062,
        core__Terminology = 4001063,
        core__Support = 4001064,
        core__KernelServiceCallIntensity = 4001065,
        core__KernelCallBlockTime = 4001066,
        core__ActorInstanceGraphs = 4001067,
        core__CommunicationFlow = 4001068,
        core__StatisticsReport = 4001069,
        core__UserEventLog = 4001070,
        core__UserEventSignalPlot = 4001071,
        core__KernelObjectHistoryViewer = 4001072,
        core__MemoryHeap = 4001073,
        core__Configuring = 4001074,
        core__OpenSession = 4001075,
        core__Labels = 4001076,
        core__ThreadInstance = 4001077,
        core__RawEvents = 4001078,
        core__Notes = 4001079,
        real_time_debugger_attach = 4001029,
        debugger_remote_attach = 4001082,
        stack_max_concurrency = 4001037,
        monitor_eventsandsessiontriggers = 4001087,
        monitor_options = 4001088,
        control_panel_force_stop = 4001089,
        /// <summary>
        /// These four values, 1000 to 1003, sit far below the 4001001 to 4001089 range, so range
        /// tests built on those bounds would not cover them.
        /// </summary>
        pet_test_setup = 1000,
        pet_results = 1001,
        pet_settings = 1002,
        pet_about = 1003,
    };

}
