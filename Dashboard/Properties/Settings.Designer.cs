namespace Dashboard.Properties {
    /// <summary>
    ///   The program's user settings, with their defaults. The same defaults stand in App.config.
    ///   RecPlaybackSpeed is the session playback pace in milliseconds per frame.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.10.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Any|Default Device")]
        public string AudioInputDevice {
            get {
                return ((string)(this["AudioInputDevice"]));
            }
            set {
                this["AudioInputDevice"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Any|Default Device")]
        public string AudioOutputDevice {
            get {
                return ((string)(this["AudioOutputDevice"]));
            }
            set {
                this["AudioOutputDevice"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool BiasTEnabled {
            get {
                return ((bool)(this["BiasTEnabled"]));
            }
            set {
                this["BiasTEnabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("145925000")]
        public uint DongleFrequency {
            get {
                return ((uint)(this["DongleFrequency"]));
            }
            set {
                this["DongleFrequency"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ESEOLoggingPath {
            get {
                return ((string)(this["ESEOLoggingPath"]));
            }
            set {
                this["ESEOLoggingPath"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ESEOScienceAddress {
            get {
                return ((string)(this["ESEOScienceAddress"]));
            }
            set {
                this["ESEOScienceAddress"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ESEOSciencePort {
            get {
                return ((string)(this["ESEOSciencePort"]));
            }
            set {
                this["ESEOSciencePort"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ESEOScienceStream {
            get {
                return ((bool)(this["ESEOScienceStream"]));
            }
            set {
                this["ESEOScienceStream"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Collapsed")]
        public string ESEOScienceTab {
            get {
                return ((string)(this["ESEOScienceTab"]));
            }
            set {
                this["ESEOScienceTab"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastRunRevision {
            get {
                return ((string)(this["LastRunRevision"]));
            }
            set {
                this["LastRunRevision"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool LoggingEnabled {
            get {
                return ((bool)(this["LoggingEnabled"]));
            }
            set {
                this["LoggingEnabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string MELROTRAWarehouseUrl {
            get {
                return ((string)(this["MELROTRAWarehouseUrl"]));
            }
            set {
                this["MELROTRAWarehouseUrl"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double RangeMin {
            get {
                return ((double)(this["RangeMin"]));
            }
            set {
                this["RangeMin"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("48000")]
        public double RangeMax {
            get {
                return ((double)(this["RangeMax"]));
            }
            set {
                this["RangeMax"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5000")]
        public int RecPlaybackSpeed {
            get {
                return ((int)(this["RecPlaybackSpeed"]));
            }
            set {
                this["RecPlaybackSpeed"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string WarehouseAuthCode {
            get {
                return ((string)(this["WarehouseAuthCode"]));
            }
            set {
                this["WarehouseAuthCode"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string WarehouseSiteId {
            get {
                return ((string)(this["WarehouseSiteId"]));
            }
            set {
                this["WarehouseSiteId"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool WarehouseStreamData {
            get {
                return ((bool)(this["WarehouseStreamData"]));
            }
            set {
                this["WarehouseStreamData"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string UpdateCheckUrl {
            get {
                return ((string)(this["UpdateCheckUrl"]));
            }
            set {
                this["UpdateCheckUrl"] = value;
            }
        }
    }
}
