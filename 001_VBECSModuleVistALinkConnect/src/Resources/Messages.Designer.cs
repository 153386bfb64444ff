namespace VBECS.Module.VistALinkConnect.Resources
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Messages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("VBECS.Module.VistALinkConnect.Resources.Messages", typeof(Messages).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture { get; set; }
        
        /// <summary>
        ///   Looks up a localized string similar to New Verify Code and Confirm New Verify Code do not match.
        /// </summary>
        internal static string NewVerifyCodeAndConfirmNewVerifyCodeDoNotMatch => ResourceManager.GetString("NewVerifyCodeAndConfirmNewVerifyCodeDoNotMatch", Culture);
        
        /// <summary>
        ///   Looks up a localized string similar to New Verify Code can't be the same as the current Verify Code.
        /// </summary>
        internal static string NewVerifyCodeCantBeTheSameAsCurrentVerifyCode => ResourceManager.GetString("NewVerifyCodeCantBeTheSameAsCurrentVerifyCode", Culture);
        
        /// <summary>
        ///   Looks up a localized string similar to Access Code is required.
        /// </summary>
        internal static string VistAAccessCodeIsRequired => ResourceManager.GetString("VistAAccessCodeIsRequired", Culture);
        
        /// <summary>
        ///   Looks up a localized string similar to Confirm New Verify Code is required.
        /// </summary>
        internal static string VistAConfirmNewVerifyCodeIsRequired => ResourceManager.GetString("VistAConfirmNewVerifyCodeIsRequired", Culture);
        
        /// <summary>
        ///   Looks up a localized string similar to New Verify Code is required.
        /// </summary>
        internal static string VistANewVerifyCodeIsRequired => ResourceManager.GetString("VistANewVerifyCodeIsRequired", Culture);
        
        /// <summary>
        ///   Looks up a localized string similar to The code contains a character that is not allowed (; ^ :).
        /// </summary>
        internal static string VistASecurityCodeDisallowedCharFoundInInputString => ResourceManager.GetString("VistASecurityCodeDisallowedCharFoundInInputString", Culture);
        
        /// <summary>
        ///   Looks up a localized string similar to The code must be at least {0} characters long.
        /// </summary>
        internal static string VistASecurityCodeInputStringIsTooShort => ResourceManager.GetString("VistASecurityCodeInputStringIsTooShort", Culture);
        
        /// <summary>
        ///   Looks up a localized string similar to Verify Code is required.
        /// </summary>
        internal static string VistAVerifyCodeIsRequired => ResourceManager.GetString("VistAVerifyCodeIsRequired", Culture);
        
        /// <summary>
        ///   Looks up a localized string similar to Current Verify Code is required.
        /// </summary>
        internal static string VistAVerifyCurrentCodeIsRequired => ResourceManager.GetString("VistAVerifyCurrentCodeIsRequired", Culture);
    }
}
