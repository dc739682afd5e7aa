namespace ExGPG.Utility {
    /// <summary>
    ///   A strongly-typed settings wrapper.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed partial class ExGpgSettings : global::System.Configuration.ApplicationSettingsBase {
        
        private static ExGpgSettings defaultInstance = ((ExGpgSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new ExGpgSettings())));
        
        public static ExGpgSettings Default {
            get {
                return defaultInstance;
            }
        }
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("C:\\Program Files (x86)\\GNU\\GnuPG")]
        public string GpgPath {
            get {
                return ((string)(this["GpgPath"]));
            }
            set {
                this["GpgPath"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string UserKeyId {
            get {
                return ((string)(this["UserKeyId"]));
            }
            set {
                this["UserKeyId"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SignDefault {
            get {
                return ((bool)(this["SignDefault"]));
            }
            set {
                this["SignDefault"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool EncryptDefault {
            get {
                return ((bool)(this["EncryptDefault"]));
            }
            set {
                this["EncryptDefault"] = value;
            }
        }
    }
}
