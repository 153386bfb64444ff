/*
 * Represents one division row of a user's role assignments: the division, the roles to choose from
 * and the chosen role. It tracks whether the choice differs from the last accepted one.
 * OnPropertyChanged compares SelectedRole's Id with the accepted baseline to set IsDirty. Reset
 * restores the baseline, and Accept makes the current choice the new baseline. The row can also
 * navigate the configuration region to the division's own screen.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using VBECS.Module.ConfigureUsers.Model;
using VBECS.Contract.Interfaces;
using Prism.Events;
using VBECS.Contract.Events;
using VBECS.Contract.Models.ToastMessage;
using VBECS.Module.ConfigureUsers.Resources;

namespace VBECS.Module.ConfigureUsers.ViewModels
{
    public class DivisionalAccessItemViewModel : BindableBase
    {
        private UserRoleModel _selectedRole;
        /// <summary>
        /// The accepted baseline, while _selectedRole holds the live choice; both start equal, so a
        /// new row is not dirty.
        /// </summary>
        private UserRoleModel _selectedRoleModel;
        private readonly IEventAggregator _eventAggregator;
        private readonly IRegionManager _regionManager;
        private bool _isDirty;

        public ICommand NavigateToDivisionCommand { get; }

        public DivisionalAccessItemViewModel(IDivision division, IEnumerable<UserRoleModel> userRoles, UserRoleModel selectedRole, IEventAggregator eventAggregator, IRegionManager regionManager)
        {
            Division = division;
            UserRoles = userRoles;
            _selectedRole = selectedRole;
            _selectedRoleModel = selectedRole;
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            // The command can run only for divisions that have a VbecsId.
            NavigateToDivisionCommand = new DelegateCommand(on_division_navigate_command, () => Division.VbecsId != null);
        }

        private void on_division_navigate_command()
        {
            // The division's Id travels as the "id" navigation parameter; a failed navigation
            // shows an error toast carrying the division name and the error message.
            var navigationParameters = new NavigationParameters { { "id", Division.Id } };

            _regionManager.RequestNavigate("VbecsAdmin.ConfigurationSectionRegion", new Uri("ConfigureDivisionView", UriKind.Relative),
                nr =>
                {
                    if (nr.Error != null)
                        _eventAggregator.GetEvent<AddToastMessageEvent>()
                        .Publish(new AddToastMessageEventPayload(new ErrorToastMessage(Guid.NewGuid(), "Error", string.Format(Messages.CantNavigate, Division.DivisionName) + nr.Error.Message, null, false, nr.Error)));
                }, navigationParameters);
        }

        public IDivision Division { get; }

        public IEnumerable<UserRoleModel> UserRoles { get; }

        public string Warning
        {
            get { return Division == null ? "This division is defined only in VistA" : null; }
        }

        public bool Disabled
        {
            // Warning is non-null only when Division is null, so the short-circuit keeps
            // Division.State from being read on a null division.
            get { return Warning != null || Division.State != DivisionStateEnum.Active; }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Dirtiness compares by Id, so a different role object with the same Id counts as
            // unchanged.
            if (propertyName == nameof(SelectedRole))
                IsDirty = _selectedRoleModel.Id != SelectedRole.Id;
        }

        public UserRoleModel SelectedRole
        {
            get { return _selectedRole; }
            set
            {
                // Any set on a division that is not Active throws, before the value is stored.
                if (Division.State != DivisionStateEnum.Active)
                    throw new ApplicationException("Can't change user's role for division that is not defined in VEBCS");

                SetProperty(ref _selectedRole, value);

            }
        }
        public bool IsDirty
        {
            get { return _isDirty; }
            set { SetProperty(ref _isDirty, value); }
        }

        public void Reset()
        {
            // Going through the setter raises OnPropertyChanged, which recomputes IsDirty as false
            // by Id.
            if (IsDirty)
                SelectedRole = _selectedRoleModel;
        }

        public void Accept()
        {
            if (!IsDirty)
                return;

            // The current choice becomes the baseline, so a later Reset returns to it.
            _selectedRoleModel = SelectedRole;
            IsDirty = false;
        }
    }
}
