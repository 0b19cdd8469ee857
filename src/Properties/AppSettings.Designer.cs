namespace LormeDor.Plugins.Front.Ixvania.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.0.3.0")]
    internal sealed partial class AppSettings : global::System.Configuration.ApplicationSettingsBase {
        private  static AppSettings defaultInstance = ((AppSettings)((global::System.Configuration.ApplicationSettingsBase.Synchronized(new AppSettings()))));

        public static AppSettings Default
        {
            get
            {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ws://dev.loyalty-service.example/ixvania/socket/")]
        public string Url
        {
            get
            {
                return ((string)(this["Url"]));
            }
            set
            {
                this["Url"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("CompanyBranchId")]
        public string CompanyBranchId
        {
            get
            {
                return ((string)(this["CompanyBranchId"]));
            }
            set
            {
                this["CompanyBranchId"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("qrUrl")]
        public string QrUrl
        {
            get
            {
                return ((string)(this["QrUrl"]));
            }
            set
            {
                this["QrUrl"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://api.loyalty-service.example")]
        public string UrlForRequest
        {
            get
            {
                return ((string)(this["UrlForRequest"]));
            }
            set
            {
                this["UrlForRequest"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("YOUR_API_KEY")]
        public string Key
        {
            get
            {
                return ((string)(this["Key"]));
            }
            set
            {
                this["Key"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public int TimeWebSoketSecond
        {
            get
            {
                return ((int)(this["TimeWebSoketSecond"]));
            }
            set
            {
                this["TimeWebSoketSecond"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("30")]
        public int DaysForSearch
        {
            get
            {
                return ((int)(this["DaysForSearch"]));
            }
            set
            {
                this["DaysForSearch"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool EnebleHistory
        {
            get
            {
                return ((bool)(this["EnebleHistory"]));
            }
            set
            {
                this["EnebleHistory"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool EneblePrintQrBill
        {
            get
            {
                return ((bool)(this["EneblePrintQrBill"]));
            }
            set
            {
                this["EneblePrintQrBill"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool EnebleWS
        {
            get
            {
                return ((bool)(this["EnebleWS"]));
            }
            set
            {
                this["EnebleWS"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool EnebleDeliveryPay
        {
            get
            {
                return ((bool)(this["EnebleDeliveryPay"]));
            }
            set
            {
                this["EnebleDeliveryPay"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("72c2277f-8e38-4a4a-ab5c-a8b6bed1c89d")]
        public global::System.Guid DefaultPaymentTypeId
        {
            get
            {
                return ((global::System.Guid)(this["DefaultPaymentTypeId"]));
            }
            set
            {
                this["DefaultPaymentTypeId"] = value;
            }
        }
    }
}
