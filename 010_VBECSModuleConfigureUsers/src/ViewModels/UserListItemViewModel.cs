/*
 * Represents one VistA user row, combining the VistA record, any VBECS attributes and any mapped
 * Windows account. The constructor takes identity from the VistA user. When attributes exist, it
 * also takes the initials, VBECS id and row version, then compares the Windows account's email and
 * full name with the stored ones to set the out-of-sync flag. State follows VbecsId alone. Define
 * and Undefine switch the state by setting or clearing the id, row version and account together.
 */
using System;
using Prism.Mvvm;
using VBECS.Common2.Dto.ClientContext;
using VBECS.Common2.Dto.User;
using VBECS.Common2.Dto.VistALink;
using VBECS.Module.ConfigureUsers.Model;

namespace VBECS.Module.ConfigureUsers.ViewModels
{
    public class UserListItemViewModel : BindableBase
    {
        public UserListItemViewModel(AdminUserAttributes userAttributes,
            VistaUserDto vistaUser,
            PrincipalDto windowsAccount)
        {
            if (vistaUser == null)
                throw new ArgumentNullException(nameof(vistaUser), "VistA user information is required");

            // Id is new for every instance and is separate from VbecsId, which comes only from
            // stored attributes or from Define.
            Id = Guid.NewGuid();
            Duz = vistaUser.Duz;
            // The comma becomes a space, so "Keller,Dana" with DUZ 110 shows as "Keller Dana (110)".
            DisplayName = $"{vistaUser.Name.Replace(',', ' ')} ({Duz})";

            VistAUser = vistaUser;
            WindowsAccount = windowsAccount;

            // Without attributes, Initials, VbecsId and RowVersion stay null, State is Undefined,
            // and IsOutOfSyncWithAd stays null rather than false.
            if (userAttributes != null)
            {
                Initials = userAttributes.Initials;
                VbecsId = userAttributes.Id;
                RowVersion = userAttributes.RowVersion;
                // With no Windows account this is false. Otherwise, a differing email makes it
                // true, and so does a name that differs ignoring case, where the name is built as
                // given name, space, second name. For example, given name A and second name B
                // match a stored name of "a b".
                IsOutOfSyncWithAd = WindowsAccount != null && (
                                        !string.Equals(WindowsAccount.Email, userAttributes.Email, StringComparison.OrdinalIgnoreCase) ||
                                        !string.Equals($"{WindowsAccount.GivenName} {WindowsAccount.SecondName}", userAttributes.Name, StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>
        /// Check if vbecs user has window account data (email, name) and if they are different from Window account information, e.g., VBECS user is out of sync with AD.
        /// This flag is required to re-sync VBECS user with AD by updating VBECS user name and email with values from AD. 
        /// </summary>
        public bool? IsOutOfSyncWithAd { get; set; }

        public PrincipalDto WindowsAccount { get; protected set; }
        public VistaUserDto VistAUser { get; protected set; }

        public string Duz { get; protected set; }
        public string DisplayName { get; protected set; }
        public string Initials { get; protected set; }
        public byte[] RowVersion { get; protected set; }

        public UserStateEnum State => !VbecsId.HasValue ? UserStateEnum.Undefined : UserStateEnum.Defined;

        public Guid Id { get; }

        public Guid? VbecsId { get; protected set; }

        public string Email => WindowsAccount?.Email;

        public string Name
        {
            get
            {
                if (WindowsAccount != null)
                    return $"{WindowsAccount.GivenName} {WindowsAccount.SecondName}";
                return null;
            }
        }

        public string UserNtLoginId => WindowsAccount?.LogonName;

        /// <summary>
        /// Returns null without an account, and adds the email part only when the account has a
        /// non-empty email.
        /// </summary>
        public string Description
        {
            get
            {
                if (WindowsAccount == null) return null;

                var result = $"Mapped to Windows user: {WindowsAccount.Name} ({WindowsAccount.LogonName})";

                if (!string.IsNullOrEmpty(Email))
                    result += $", Email: {Email}";

                return result;
            }
        }

        /// <summary>
        /// Initials, Duz and the out-of-sync flag are left as they were, and only the three values
        /// tied to the VBECS definition are cleared.
        /// </summary>
        public void Undefine()
        {
            VbecsId = null;
            RowVersion = null;
            WindowsAccount = null;

            RaisePropertyChanged(nameof(State));
            RaisePropertyChanged(nameof(UserNtLoginId));
            RaisePropertyChanged(nameof(Description));
        }

        /// <summary>
        /// Sets the same three values that Undefine clears, so State becomes Defined, and the login
        /// and description follow the new account.
        /// </summary>
        public void Define(Guid vbecsId, PrincipalDto windowsAccount, byte[] rowVersion)
        {
            VbecsId = vbecsId;
            RowVersion = rowVersion;
            WindowsAccount = windowsAccount;

            RaisePropertyChanged(nameof(State));
            RaisePropertyChanged(nameof(UserNtLoginId));
            RaisePropertyChanged(nameof(Description));
        }
    }
}
