namespace Sage.PL.JPK.ViewLayer.Properties
{
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.9.0.0")]
    internal sealed partial class JPKSettings : global::System.Configuration.ApplicationSettingsBase
    {
        
        private static JPKSettings defaultInstance = ((JPKSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new JPKSettings())));

        public static JPKSettings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SelectedBankAccountNumber
        {
            get
            {
                return ((string)(this["SelectedBankAccountNumber"]));
            }
            set
            {
                this["SelectedBankAccountNumber"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SelectedReportType
        {
            get
            {
                return ((string)(this["SelectedReportType"]));
            }
            set
            {
                this["SelectedReportType"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection SelectedInventory
        {
            get
            {
                return ((global::System.Collections.Specialized.StringCollection)(this["SelectedInventory"]));
            }
            set
            {
                this["SelectedInventory"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SelectedAccountancyAccount
        {
            get
            {
                return ((string)(this["SelectedAccountancyAccount"]));
            }
            set
            {
                this["SelectedAccountancyAccount"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DirectoryPath
        {
            get
            {
                return ((string)(this["DirectoryPath"]));
            }
            set
            {
                this["DirectoryPath"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SelectedTaxOffice
        {
            get
            {
                return ((string)(this["SelectedTaxOffice"]));
            }
            set
            {
                this["SelectedTaxOffice"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IncludeVAT7Data
        {
            get
            {
                return ((bool)(this["IncludeVAT7Data"]));
            }
            set
            {
                this["IncludeVAT7Data"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IncludeBufferData
        {
            get
            {
                return ((bool)(this["IncludeBufferData"]));
            }
            set
            {
                this["IncludeBufferData"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0001-01-01")]
        public global::System.DateTime StartDate
        {
            get
            {
                return ((global::System.DateTime)(this["StartDate"]));
            }
            set
            {
                this["StartDate"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0001-01-01")]
        public global::System.DateTime EndDate
        {
            get
            {
                return ((global::System.DateTime)(this["EndDate"]));
            }
            set
            {
                this["EndDate"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string StartSelectedDatePeriod
        {
            get
            {
                return ((string)(this["StartSelectedDatePeriod"]));
            }
            set
            {
                this["StartSelectedDatePeriod"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string EndSelectedDatePeriod
        {
            get
            {
                return ((string)(this["EndSelectedDatePeriod"]));
            }
            set
            {
                this["EndSelectedDatePeriod"] = value;
            }
        }
    }
}
