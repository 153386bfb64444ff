/*
 * Builds a fixed user list for the configure-users screen from four administration records and
 * turns each record into a list item whose state depends on whether it has VBECS attributes. The
 * third record has no attributes, so its item has no VBECS id and reports Undefined, while the
 * other three report Defined. Every item is built without a Windows account. As a result, no item
 * has an email, login or description, and the out-of-sync flag is false where attributes exist and
 * null where they do not. The filter selector starts on Defined, and its change callback does
 * nothing, so picking another filter leaves Users unchanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Prism.Mvvm;
using VBECS.ClientDomain.ViewModels;
using VBECS.Common2.ClientContext;
using VBECS.Common2.Dto.ClientContext;
using VBECS.Common2.Dto.User;
using VBECS.Common2.Dto.VistALink;
using VBECS.Contract.Extensions;
using VBECS.Module.ConfigureUsers.Model;
using VBECS.Module.ConfigureUsers.ViewModels;
using VBECS.Module.ConfigureUsers.Resources;

namespace VBECS.Module.ConfigureUsers.Design
{
    public class DConfigureUsersViewModel : BindableBase
    {
        private SelectListItemViewModel<ListFilterEnum> _listFilter;
        private ObservableCollection<UserListItemViewModel> _users;
        private UserListItemViewModel _listItemViewModelSelected;
        private bool _isBusy;

        public bool IsEnabledForFocus { get; } = true;

        public DConfigureUsersViewModel()
        {
            var vbecsUsers = new List<UserAdministrationDto> {
                new UserAdministrationDto(
                    "Dana,Keller", "110", 
                    new AdminUserAttributes(Guid.NewGuid(), @"DNS   kelled", "Dana Keller", "DK", true, "Dana.Keller@DNS   ", "Dana,Keller", new byte[]{})),
                new UserAdministrationDto(
                    "Mark,Lewis", "220", 
                    new AdminUserAttributes(Guid.NewGuid(), @"DNS   lewism", "Mark Lewis", "ML", false, "Mark.Lewis@DNS   ", "Mark,Lewis", new byte[]{})),
                new UserAdministrationDto(
                    "Bob,Dilan", "330", 
                    null),
                new UserAdministrationDto(
                    "Bruce,Willis", "440", 
                    new AdminUserAttributes(Guid.NewGuid(), @"DNS   willis", "Bruce Willis", "BW", true, "Bruce.Willis@DNS   ", "Bruce,Willis", new byte[]{})), 
            };

            // The empty lambda means a filter change triggers no reloading, and Users is set only
            // once below.
            ListFilter = new SelectListItemViewModel<ListFilterEnum>(ListFilterEnum.Defined, filter => {} );

            // Only the record's DUZ and VistA name feed the VistA user. The initials argument is
            // the same literal for every item, and the Windows account is null.
            Users = vbecsUsers.Select(x => 
                new UserListItemViewModel(x.UserAttributes, new VistaUserDto(x.Duz, x.VistAUserName, "vistainitials"), null)).ToObservableCollection();
        }

        public SelectListItemViewModel<ListFilterEnum> ListFilter
        {
            get => _listFilter;
            set => SetProperty(ref _listFilter, value);
        }

        public ObservableCollection<UserListItemViewModel> Users
        {
            get => _users;
            set => SetProperty(ref _users, value);
        }
        
        public ICommand SelectUserCommand { get; }

        public UserListItemViewModel ListItemViewModelSelected
        {
            get => _listItemViewModelSelected;
            set => SetProperty(ref _listItemViewModelSelected, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        /// <summary>
        /// These four flags are plain auto-properties, so setting them raises no change
        /// notification, unlike the SetProperty-backed properties above.
        /// </summary>
        public bool IsActiveFilterChecked { get; set; }

        public bool IsInactiveFilterChecked { get; set; }

        public bool IsUndefinedFilterChecked { get; set; }

        public bool IsWarningFilterChecked { get; set; }
    }
}
