namespace GT_Material_Browser.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PathSetting {
            get {
                return ((string)(this["PathSetting"]));
            }
            set {
                this["PathSetting"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string GlobalDmtSetting {
            get {
                return ((string)(this["GlobalDmtSetting"]));
            }
            set {
                this["GlobalDmtSetting"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string CrossHatchSetting {
            get {
                return ((string)(this["CrossHatchSetting"]));
            }
            set {
                this["CrossHatchSetting"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SheetMetalSetting {
            get {
                return ((string)(this["SheetMetalSetting"]));
            }
            set {
                this["SheetMetalSetting"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string GraphicsLibSetting {
            get {
                return ((string)(this["GraphicsLibSetting"]));
            }
            set {
                this["GraphicsLibSetting"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SubfolderSetting {
            get {
                return ((bool)(this["SubfolderSetting"]));
            }
            set {
                this["SubfolderSetting"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Generic.List<global::GT_Material_Browser.Daten.GTListParameter> ParameterSetting {
            get {
                return ((global::System.Collections.Generic.List<global::GT_Material_Browser.Daten.GTListParameter>)(this["ParameterSetting"]));
            }
            set {
                this["ParameterSetting"] = value;
            }
        }
    }
}
