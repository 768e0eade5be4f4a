namespace TaskTray.Properties {
    
    
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TaskTray.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースの
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string Message_ConfirmSettingUpdate {
            get {
                return ResourceManager.GetString("Message_ConfirmSettingUpdate", resourceCulture);
            }
        }
        
        internal static string Message_InvalidCharacter {
            get {
                return ResourceManager.GetString("Message_InvalidCharacter", resourceCulture);
            }
        }
        
        internal static string Message_RangeError {
            get {
                return ResourceManager.GetString("Message_RangeError", resourceCulture);
            }
        }
        
        internal static string Message_UpdateFaild {
            get {
                return ResourceManager.GetString("Message_UpdateFaild", resourceCulture);
            }
        }
        
        internal static string Message_UpdateSucceeded {
            get {
                return ResourceManager.GetString("Message_UpdateSucceeded", resourceCulture);
            }
        }
        
        internal static string Message_UpdateSucceededRestart {
            get {
                return ResourceManager.GetString("Message_UpdateSucceededRestart", resourceCulture);
            }
        }
        
        internal static string Text_LogFolder {
            get {
                return ResourceManager.GetString("Text_LogFolder", resourceCulture);
            }
        }
        
        internal static string WindowTitle_Confirm {
            get {
                return ResourceManager.GetString("WindowTitle_Confirm", resourceCulture);
            }
        }
        
        internal static string WindowTitle_Error {
            get {
                return ResourceManager.GetString("WindowTitle_Error", resourceCulture);
            }
        }
        
        internal static string WindowTitle_Info {
            get {
                return ResourceManager.GetString("WindowTitle_Info", resourceCulture);
            }
        }
    }
}
