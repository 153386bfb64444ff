/*
 * Presents a fixed VistA user who is already defined in VBECS, with three inner panels: one to
 * define the user from four Windows accounts, one to choose a different mapped Windows account,
 * and one to change initials. The constructor sets the name, marks the view dirty and not busy,
 * and builds a three-line description. It then assigns a new InnerViewModels collection holding
 * the three panels in that order. The define and map panels draw on the same list of Windows
 * accounts, the map panel through one PrincipalField wrapper per account. IsUndefinedInVbecs is
 * fixed at false.
 */
using System; 
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Prism.Mvvm;
using VBECS.ClientDomain.Interfaces;
using VBECS.Common2.ClientContext;
using VBECS.Common2.Dto.ClientContext;
using VBECS.Common2.Dto.User;
using VBECS.Common2.Dto.VistALink;
using VBECS.Module.ConfigureUsers.ViewModels; 

namespace VBECS.Module.ConfigureUsers.Design
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class DUserViewModel : BindableBase
    {
        public ObservableCollection<IUpdateControlViewModel> InnerViewModels
        {
            get => _innerViewModels;
            set => SetProperty(ref _innerViewModels, value);
        } 
        /// <summary>
        /// Unlike the undefined-user model, this field starts null and is filled only by the
        /// assignment in the constructor.
        /// </summary>
        private ObservableCollection<IUpdateControlViewModel> _innerViewModels;

        private string _name;
        private string _description;
        private bool _isDirty;
        private bool _isBusy;
        private bool _isRefreshing;
         
        public DUserViewModel()
        {
            Name = "Cool Guy";
            // Setting IsDirty to true from the start shows the view in its edited state, while
            // IsRefreshing is left false.
            IsDirty = true;
            IsBusy = false;

            Description = $"VistA User DUZ: {333}";
            Description += Environment.NewLine + $"Windows Login ID: {@"DNS   coolguy"}";
            Description += Environment.NewLine + "Email: coolguy@DNS   ";

            // Seven role entries pair each role type with a display text and a number from 0 to 6,
            // with None first at 0.
            var userRoleDtos = new List<UserRoleDto> {
                new UserRoleDto(UserRoleTypeEnum.None, "-- None --", 0),
                new UserRoleDto(UserRoleTypeEnum.Tech, "Technologist", 1), 
                new UserRoleDto(UserRoleTypeEnum.EnhancedTechnologist, "Enhanced Technologist", 2), 
                new UserRoleDto(UserRoleTypeEnum.LeadTechnologist, "Lead Technologist", 3),  
                new UserRoleDto(UserRoleTypeEnum.Supervisor, "Traditional Supervisor", 4), 
                new UserRoleDto(UserRoleTypeEnum.EnhancedSupervisor, "Enhanced Supervisor", 5),  
                new UserRoleDto(UserRoleTypeEnum.Admin, "Administrator/Supervisor", 6),  
            };

            var availableWindowsUsers = new List<PrincipalDto> {
                new PrincipalDto("VBECS User1", new[] {default(UserRoles)}, @"DNS   user1", "second1", "given1", "user1@DNS   ", "Contractor" ),
                new PrincipalDto("VBECS User2", new[] {default(UserRoles), UserRoles.Pathologist}, @"DNS   user2", "second2", "given2", "user2@DNS   ", "Contractor" ),
                new PrincipalDto("VBECS User3", new[] {default(UserRoles)}, @"DNS   user3", "second3", "given3", "user3@DNS   ", "Contractor" ),
                new PrincipalDto("VBECS User4", new[] {default(UserRoles)}, @"DNS   user4", "second4", "given4", "user4@DNS   ", "Contractor" ),
            }.ToList();

            // Each account is wrapped with its display Name as the field label. The list keeps the
            // account order, so index 0 is the first account.
            var mapFields = availableWindowsUsers.Select(x => new PrincipalField(x.Name, x)).ToList();

            InnerViewModels = new ObservableCollection<IUpdateControlViewModel>
            {
                new DefineVbecsUserViewModel(
                    availableWindowsUsers,
                    new VistaUserDto("110", "Cool,Guy", "CG"),
                    "UsersAdGroupName",
                    (dto, email, initials) => false,
                    "VBECS User",
                    "Define VistA user in VBECS"),

                new SelectPrincipalViewModel(mapFields, mapFields[0], "UsersAdGroupName", vm => true, "Mapped Windows User", "Map VistA user to different Windows User"),

                new UpdateInitialsViewModel("DK", "Initials", "Change User's Initials", vm => true, null, null),
            };
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }
         
        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        public bool IsDirty
        {
            get => _isDirty;
            set => SetProperty(ref _isDirty, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
            
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public bool IsUndefinedInVbecs => false;
 
        public ICommand UndefineUserCommand { get; }
    }
}
