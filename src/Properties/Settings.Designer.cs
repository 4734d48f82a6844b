namespace TormeLin.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.0.3.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)global::System.Configuration.SettingsBase.Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.Configuration.DefaultSettingValue("demo")]
        public string user
        {
            get { return (string)this["user"]; }
            set { this["user"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.Configuration.DefaultSettingValue("demo")]
        public string password
        {
            get { return (string)this["password"]; }
            set { this["password"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.Configuration.DefaultSettingValue("En")]
        public string language
        {
            get { return (string)this["language"]; }
            set { this["language"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.Configuration.DefaultSettingValue("0")]
        public int screen_size
        {
            get { return (int)this["screen_size"]; }
            set { this["screen_size"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.Configuration.DefaultSettingValue("0>|Radius=3|")]
        public string vm_settings
        {
            get { return (string)this["vm_settings"]; }
            set { this["vm_settings"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.Configuration.DefaultSettingValue("True")]
        public bool NeedsUpgrade
        {
            get { return (bool)this["NeedsUpgrade"]; }
            set { this["NeedsUpgrade"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.Configuration.DefaultSettingValue("True")]
        public bool News
        {
            get { return (bool)this["News"]; }
            set { this["News"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.Configuration.DefaultSettingValue("True")]
        public bool Jokes
        {
            get { return (bool)this["Jokes"]; }
            set { this["Jokes"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.Configuration.DefaultSettingValue("50")]
        public int RepairCycle
        {
            get { return (int)this["RepairCycle"]; }
            set { this["RepairCycle"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.Configuration.DefaultSettingValue("3")]
        public int RestartEvery
        {
            get { return (int)this["RestartEvery"]; }
            set { this["RestartEvery"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.Configuration.DefaultSettingValue("True")]
        public bool CheckReconnect
        {
            get { return (bool)this["CheckReconnect"]; }
            set { this["CheckReconnect"] = value; }
        }
    }
}
