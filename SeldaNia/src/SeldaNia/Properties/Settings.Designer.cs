namespace SeldaNia.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Last_Session.ses")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string LastSessionFile {
            get {
                return ((string)(this["LastSessionFile"]));
            }
            set {
                this["LastSessionFile"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Drawing.Size ParentSize {
            get {
                return ((global::System.Drawing.Size)(this["ParentSize"]));
            }
            set {
                this["ParentSize"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("default.products")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string ProductListFile {
            get {
                return ((string)(this["ProductListFile"]));
            }
            set {
                this["ProductListFile"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool ParentMaxd {
            get {
                return ((bool)(this["ParentMaxd"]));
            }
            set {
                this["ParentMaxd"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Drawing.Point ParentLoc {
            get {
                return ((global::System.Drawing.Point)(this["ParentLoc"]));
            }
            set {
                this["ParentLoc"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"<?xml version=""1.0"" encoding=""utf-16""?>
<ArrayOfString xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">
  <string>Rev 1.14.0.0</string>
  <string>-------------------</string>
  <string>Bug fixes: n/a</string>
  <string>Features: 593</string>
  <string />
  <string>Rev 1.13.0.0</string>
  <string>-------------------</string>
  <string>Bug fixes: 592</string>
  <string>Features: n/a</string>
  <string />
  <string>Rev 1.12.0.0</string>
  <string>-------------------</string>
  <string>Bug fixes: n/a</string>
  <string>Features: 591</string>
  <string />
  <string>Rev 1.11.0.0</string>
  <string>-------------------</string>
  <string>Bug fixes: 589</string>
  <string>Features: 590</string>
  <string />
  <string>Rev 1.10.0.0</string>
  <string>-------------------</string>
  <string>Bug fixes: 588</string>
  <string>Features: n/a</string>
  <string />
  <string>Rev 1.9.0.0</string>
  <string>-------------------</string>
  <string>Bug fixes: n/a</string>
  <string>Features: 587</string>
  <string />
  <string>Rev 1.8.0.0</string>
  <string>-------------------</string>
  <string>Bug fixes: 586</string>
  <string>Features: n/a</string>
  <string />
  <string>Rev 1.7.0.0</string>
  <string>-------------------</string>
  <string>Bug fixes: 345, 582</string>
  <string>Features: n/a</string>
  <string />
  <string>Rev 1.6.0.0</string>
  <string>-------------------</string>
  <string>Bug fixes: 355, 357, 400</string>
  <string>Features: 356, 549</string>
  <string />
  <string>Rev 1.5.0.0</string>
  <string>-------------------</string>
  <string>Bug fixes: 348, 346</string>
  <string>Features: n/a</string>
  <string />
  <string>Rev 1.4.0.0</string>
  <string>-------------------</string>
  <string>Bug fixes: 341, 342, 343, 344</string>
  <string>Features: 345, 346</string>
</ArrayOfString>")]
        public global::System.Collections.Specialized.StringCollection revHistory {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["revHistory"]));
            }
            set {
                this["revHistory"] = value;
            }
        }
    }
}
