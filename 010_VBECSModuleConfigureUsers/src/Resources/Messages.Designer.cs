namespace VBECS.Module.ConfigureUsers.Resources
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Messages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Messages() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("VBECS.Module.ConfigureUsers.Resources.Messages", typeof(Messages).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Are you sure you would like to undefine the current user?.
        /// </summary>
        internal static string AreYouSureYouWouldLikeToUndefineTheCurrentUser {
            get {
                return ResourceManager.GetString("AreYouSureYouWouldLikeToUndefineTheCurrentUser", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Can't navigate to {0} view. Error: .
        /// </summary>
        internal static string CantNavigate {
            get {
                return ResourceManager.GetString("CantNavigate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid email format..
        /// </summary>
        internal static string EmailFormatErrorMessage {
            get {
                return ResourceManager.GetString("EmailFormatErrorMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Initials are required..
        /// </summary>
        internal static string EmptyInitialsErrorMessage {
            get {
                return ResourceManager.GetString("EmptyInitialsErrorMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} has been successfully undefined..
        /// </summary>
        internal static string HasBeenSuccessfullyUndefined {
            get {
                return ResourceManager.GetString("HasBeenSuccessfullyUndefined", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Initials must be 2 to 5 characters long..
        /// </summary>
        internal static string OutOfRangeInitialsErrorMessage {
            get {
                return ResourceManager.GetString("OutOfRangeInitialsErrorMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Selected VistA user doesn't have initials assigned..
        /// </summary>
        internal static string SelectedVistAUserDoesntHaveInitialsAssigned {
            get {
                return ResourceManager.GetString("SelectedVistAUserDoesntHaveInitialsAssigned", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The following VBECS users were undefined because they do not match any VistA user:.
        /// </summary>
        internal static string TheFollowingVBECSUsersWhereUndefinedNotMatchingVistAUser {
            get {
                return ResourceManager.GetString("TheFollowingVBECSUsersWhereUndefinedNotMatchingVistAUser", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The following VBECS users were undefined because they do not match any Windows user:.
        /// </summary>
        internal static string TheFollowingVBECSUsersWhereUndefinedNotMatchingWindowsUser {
            get {
                return ResourceManager.GetString("TheFollowingVBECSUsersWhereUndefinedNotMatchingWindowsUser", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to This operation will remove all VBECS access for the current VistA user..
        /// </summary>
        internal static string ThisOperationWillRemoveAllVBECSAccessForCurrentVistAUser {
            get {
                return ResourceManager.GetString("ThisOperationWillRemoveAllVBECSAccessForCurrentVistAUser", resourceCulture);
            }
        }
    }
}
