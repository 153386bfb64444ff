/*
 * Shows and edits one user chosen by navigation. OnNavigatedTo reads the user from UsersPresenter
 * and starts do_refresh_model. That method loads Windows principals, syncs and loads the
 * administration record, then rebuilds InnerViewModels on the UI dispatcher. A user without
 * _vbecsId gets one define editor; otherwise mapping, initials and divisional-access editors are
 * added, each sending a command through _userService and toasting on success. Undefining,
 * refreshing and leaving the page all pass through can_leave_page, which blocks while busy and
 * asks before dropping unsaved edits.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.ObjectBuilder2;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using VBECS.ClientDomain.Interfaces;
using VBECS.Common2.ClientContext;
using VBECS.Common2.Dto.ClientContext;
using VBECS.Common2.Dto.User;
using VBECS.Common2.Dto.VistALink;
using VBECS.Common2.ServiceContract;
using VBECS.Contract.Events;
using VBECS.Contract.Interfaces;
using VBECS.Contract.Models.ToastMessage;
using VBECS.Module.ConfigureUsers.Model;
using VBECS.Module.ConfigureUsers.Presenters;
using VBECS.Module.ConfigureUsers.Services;

namespace VBECS.Module.ConfigureUsers.ViewModels
{
    /// <summary>
    /// Acts as a Prism navigation target that can veto leaving and be refreshed, with all editing
    /// delegated to the IUpdateControlViewModel items in InnerViewModels.
    /// </summary>
    public class UserViewModel : BindableBase, IConfirmNavigationRequest, INavigationAware, IRefresh
    {
        public ICommand StateCommand { get; }
        public ICommand NavigateToDivisionCommand { get; }

        public UserViewModel(IServiceAdapter<IUsersService> userService, UsersPresenter usersPresenter,
            UsersPrincipalsService usersPrincipalsService, IUserContext userContext, IDivisionsPresenter divisionsPresenter,
            IEventAggregator eventAggregator, IRegionManager regionManager, IAppSettingsPresenter appSettingsPresenter,
            INavigationBarPresenter navigationBarPresenter)
        {
            _userService = userService;
            _usersPresenter = usersPresenter;
            _eventAggregator = eventAggregator;
            _appSettingsPresenter = appSettingsPresenter;
            _usersPrincipalsService = usersPrincipalsService;
            _regionManager = regionManager;
            _navigationBarPresenter = navigationBarPresenter;

            _userContext = userContext;
            _divisionsPresenter = divisionsPresenter;

            InnerViewModels = new ObservableCollection<IUpdateControlViewModel>();

            // StateCommand is the undefine action; it has no can-execute check, so its guards live
            // inside on_state_command.
            StateCommand = new DelegateCommand(on_state_command);
        }

        /// <summary>
        /// Undefines the current user only after can_leave_page passes and the user confirms; the
        /// dialog defaults to Cancel.
        /// </summary>
        private void on_state_command()
        {
            if (!can_leave_page()) return;

            if (renrelio.vbecs.Control.DialogService.DialogService.Instance.ShowMessageBox(Resources.Messages.ThisOperationWillRemoveAllVBECSAccessForCurrentVistAUser,
                    Resources.Messages.AreYouSureYouWouldLikeToUndefineTheCurrentUser,
                    MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.Cancel)
                == MessageBoxResult.OK)
            {
                // The command is keyed by _model.Id, which is set by the last successful
                // do_refresh_model load.
                var response =
                    _userService.Execute(
                        s => s.Handle(new UndefineUserCommand(_model.Id, new byte[] {})));

                // When the service reports an exception, nothing local changes: the presenter
                // entry, State and editors stay as they were.
                if (!response.Response.HasException)
                {
                    // Single throws unless the presenter holds exactly one user with _id. The
                    // shared entry is updated first, and _vbecsId is copied from it so
                    // IsUndefinedInVbecs follows the entry.
                    var user = _usersPresenter.Users.Single(x => x.Id == _id);
                    user.Undefine();
                    _vbecsId = user.VbecsId;
                    State = user.State;

                    _eventAggregator.GetEvent<AddToastMessageEvent>().Publish(
                        new AddToastMessageEventPayload(new SuccessToastMessage(
                            Guid.NewGuid(),
                            "Command",
                            string.Format(Resources.Messages.HasBeenSuccessfullyUndefined, user.DisplayName))));

                    // The old editors are reset and then replaced by an empty collection, so no
                    // stale editor remains while navigation or the reload runs.
                    InnerViewModels.ForEach(x => x.Reset());

                    InnerViewModels = new ObservableCollection<IUpdateControlViewModel>();
                    // The region name must match the region hosting this view, or the indexer
                    // throws.
                    var navigationService = _regionManager.Regions["VbecsAdmin.ConfigurationSectionRegion"].NavigationService;

                    // Goes back only when the journal has history. Otherwise the view stays on the
                    // now-undefined user and reloads it to be defined again.
                    if (navigationService.Journal.CanGoBack)
                        navigationService.Journal.GoBack();
                    else
                        do_refresh_model(_vbecsId);
                }
            }
        }
        /// <summary>
        /// Expects an "id" parameter holding a Guid and a "roles" parameter holding an
        /// IList&lt;UserRoleDto&gt;; the casts throw if either is missing or of another type.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            _navigationBarPresenter.SelectButton("UserView");

            _id = (Guid)navigationContext.Parameters["id"];
            _usersRoles = (IList<UserRoleDto>)navigationContext.Parameters["roles"];

            var user = _usersPresenter.Users.Single(x => x.Id == _id);

            _vbecsId = user.VbecsId;
            // Commas become spaces, so "DOE,JOHN" is shown as "DOE JOHN".
            Name = user.VistAUser.Name.Replace(',', ' ');
            State = user.State;
            _vistaUser = user.VistAUser;
            // Clears the previous user's editors before the asynchronous reload fills new ones.
            InnerViewModels = new ObservableCollection<IUpdateControlViewModel>();

            do_refresh_model(_vbecsId);
        }

        public ObservableCollection<IUpdateControlViewModel> InnerViewModels
        {
            get { return _innerViewModels; }
            set { SetProperty(ref _innerViewModels, value); }
        }

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        /// <summary>
        /// IsDirty and IsBusy are computed on each read and raise no change notification;
        /// can_leave_page reads them on demand.
        /// </summary>
        public bool IsDirty => InnerViewModels.Any(x => x.IsDirty);
        /// <summary>
        /// IsBusy also counts a running refresh, so leaving or refreshing is refused while data is
        /// still loading.
        /// </summary>
        public bool IsBusy => InnerViewModels.Any(x => x.IsBusy) || _isRefreshing;

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { SetProperty(ref _isRefreshing, value); }
        }

        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }

        public UserStateEnum State
        {
            get { return _state; }
            set { SetProperty(ref _state, value); }
        }

        /// <summary>
        /// Has no setter, so refresh_view_models raises its change notification by hand.
        /// </summary>
        public bool IsUndefinedInVbecs => !_vbecsId.HasValue;

        /// <summary>
        /// Rebuilds the editors from _model, _usersPrincipals and _vistaUser, so it must run only
        /// after do_refresh_model has set them. It resets Description from scratch each time.
        /// </summary>
        private void refresh_view_models()
        {
            InnerViewModels.ForEach(x => x.Reset());
            RaisePropertyChanged(nameof(IsUndefinedInVbecs));
            InnerViewModels = new ObservableCollection<IUpdateControlViewModel>();

            Description = "VistA User DUZ: " + _vistaUser.Duz;

            if (IsUndefinedInVbecs)
            {
                // Writes the backing field, so no State change notification is raised on this
                // path.
                _state = UserStateEnum.Undefined;
                // Offers only principals whose LogonName matches no known user's UserNtLoginId,
                // compared case-insensitively with the invariant culture; "DOMAIN\\Abc" and
                // "domain\\abc" count as equal and are excluded.
                InnerViewModels.Add(new DefineVbecsUserViewModel(_usersPrincipals.Where(x =>
                            _usersPresenter.Users.All(u =>
                                CultureInfo.InvariantCulture.CompareInfo.Compare(x.LogonName, u.UserNtLoginId, CompareOptions.IgnoreCase) !=
                                0)).ToList(),
                        _vistaUser,
                        _userContext.VbecsEnvironment.UsersAdGroupName,
                        (windowsUser, email, initials) =>
                        {
                            // Called back by the define editor with the chosen principal, email
                            // and initials; true tells the editor the define succeeded, false that
                            // it failed.
                            var user = _usersPresenter.Users.Single(x => x.Id == _id);

                            var response = _userService.Execute(
                                s => s.FindGuidUserByLogonId(windowsUser.LogonName));

                            if (response.Response.HasException)
                                return false;

                            // Reuses the Guid already recorded for that logon if one exists,
                            // otherwise creates a new one.
                            var newId = response.Result.Value == null
                                ? Guid.NewGuid()
                                : response.Result.Value.Value;

                            var defineResponse =
                                _userService.Execute(
                                    s =>
                                        s.Handle(new DefineVbecsUserCommand(newId, new byte[] {}, windowsUser,
                                            _vistaUser, email, initials)));

                            if (!defineResponse.Response.HasException)
                            {
                                _eventAggregator.GetEvent<AddToastMessageEvent>().Publish(
                                    new AddToastMessageEventPayload(new SuccessToastMessage(
                                        Guid.NewGuid(),
                                        "Command",
                                        "VistA user has been successfully Defined." + Environment.NewLine + "Assign divisional access now.")));

                                // On success, the new id is stored and the presenter entry is
                                // defined before the reload, so the reload takes the defined-user
                                // branch.
                                _vbecsId = newId;

                                user.Define(newId, windowsUser, new byte[] {});

                                State = user.State;

                                do_refresh_model(_vbecsId);
                                return true;
                            }
                            return false;
                        }, "VBECS User",
                    "Define VistA user in VBECS", _eventAggregator, _appSettingsPresenter));
            }
            else
            {
                prepare_vms_for_defined_user();
            }

            // Clearing the flag here ends the refresh started in do_refresh_model on both
            // branches.
            IsRefreshing = false;
        }

        /// <summary>
        /// Adds three editors in a fixed order: Windows mapping, initials, divisional access. It
        /// relies on _model being loaded and on _id being in the presenter.
        /// </summary>
        private void prepare_vms_for_defined_user()
        {
            var userItem = _usersPresenter.Users.Single(x => x.Id == _id);

            // Appends to the DUZ line set in refresh_view_models, so each detail appears on its
            // own line.
            Description += Environment.NewLine + "VBECS User Name: " + userItem.Name;
            Description += Environment.NewLine + "Windows Login ID: " + userItem.UserNtLoginId;

            if (!string.IsNullOrEmpty(userItem.Email))
                Description += Environment.NewLine + "Email: " + userItem.Email;

            // The candidate list holds unused principals plus the one currently mapped, so the
            // current mapping can be preselected.
            var windowsUsers = _usersPrincipals.Where(x =>
                            _usersPresenter.Users.All(u =>
                                CultureInfo.InvariantCulture.CompareInfo.Compare(x.LogonName, u.UserNtLoginId, CompareOptions.IgnoreCase) !=
                                0) || CultureInfo.InvariantCulture.CompareInfo.Compare(x.LogonName, _model.UserNTLoginID, CompareOptions.IgnoreCase) == 0).Select(x => new PrincipalField(x.Name, x))
                .ToList();

            // SingleOrDefault yields null when the current login is not among the principals and
            // throws if more than one matches.
            InnerViewModels.Add(new SelectPrincipalViewModel(
                    windowsUsers,
                    windowsUsers.SingleOrDefault(x => CultureInfo.InvariantCulture.CompareInfo.Compare(x.LogonName, _model.UserNTLoginID, CompareOptions.IgnoreCase) == 0),
                    _userContext.VbecsEnvironment.UsersAdGroupName,
                    vm =>
                    {
                        // Builds the new user name from given and second name, for example "Jane"
                        // and "Doe" give "Jane Doe".
                        string newVbecsUserName = vm.GivenName + " " + vm.SecondName;

                        var response =
                            _userService.Execute(
                                s =>
                                    s.Handle(new AssingUserWindowsMappingCommand(_vbecsId.Value, vm.LogonName, newVbecsUserName, vm.Email,
                                        new byte[] {})));

                        if (!response.Response.HasException)
                        {
                            _eventAggregator.GetEvent<AddToastMessageEvent>().Publish(
                                new AddToastMessageEventPayload(new SuccessToastMessage(
                                    Guid.NewGuid(),
                                    "Command",
                                    $"VistA user has been successfully mapped to new Windows User{Environment.NewLine}{Environment.NewLine}New VBECS user name: {newVbecsUserName}")));

                            // Looks the id up again by the new logon, because the record now tied
                            // to that login may have a different Guid than _vbecsId.
                            var r = _userService.Execute(s => s.FindGuidUserByLogonId(vm.LogonName));

                            if (r.Response.HasException || r.Result.Value == null)
                            {
                                _eventAggregator.GetEvent<AddToastMessageEvent>().Publish(
                                    new AddToastMessageEventPayload(new WarningToastMessage(
                                        Guid.NewGuid(),
                                        "Command",
                                        "Failed to refresh current view")));
                                // Still returns true, because the mapping command itself
                                // succeeded; only the reload is skipped and a warning is shown.
                                return true;
                            }

                            _vbecsId = r.Result.Value;

                            userItem.Define(_vbecsId.Value, vm.Data, new byte[] { });

                            State = userItem.State;

                            do_refresh_model(_vbecsId);
                            return true;
                        }
                        return false;
                    }, "Mapped Windows User", "Map VistA user to different Windows User",_appSettingsPresenter));

            // The initials callback trims the input before sending it and does not reload the
            // model on success.
            InnerViewModels.Add(new UpdateInitialsViewModel(_model.Initials, "Initials",
                "Assign new user's Initials", (vm) =>
                {
                    var response =
                        _userService.Execute(
                            s =>
                                s.Handle(new AssignNewUserInitialsCommand(_model.Id, new byte[] { },
                                    vm.Data.Trim())));

                    if (!response.Response.HasException)
                    {
                        _eventAggregator.GetEvent<AddToastMessageEvent>().Publish(
                            new AddToastMessageEventPayload(new SuccessToastMessage(
                                Guid.NewGuid(),
                                "Command",
                                "New user's initials has been successfully assigned")));

                        return true;
                    }
                    return false;
                }, null, _appSettingsPresenter));

            // Passes the available roles from navigation and the user's current division roles;
            // the callback receives only the changed roles.
            InnerViewModels.Add(new DivisionalAccessViewModel(_usersRoles, _model.DivisionRoles,
                _divisionsPresenter, (changedRoles) =>
                {
                    var response =
                        _userService.Execute(
                            s =>
                                s.Handle(new ChangeUserDivisionalAccessCommand(_model.Id, new byte[] { },
                                    changedRoles)));

                    if (!response.Response.HasException)
                    {
                        _eventAggregator.GetEvent<AddToastMessageEvent>().Publish(
                            new AddToastMessageEventPayload(new SuccessToastMessage(
                                Guid.NewGuid(),
                                "Command",
                                "User's divisional access has been successfully assigned")));
                        return true;
                    }
                    return false;
                }, _eventAggregator, _regionManager, _appSettingsPresenter));
        }

        /// <summary>
        /// Refuses while anything is busy, with an information toast. It asks before discarding
        /// unsaved edits, and passes at once when nothing is pending.
        /// </summary>
        private bool can_leave_page()
        {
            if (IsBusy)
            {
                _eventAggregator.GetEvent<AddToastMessageEvent>().Publish(
                    new AddToastMessageEventPayload(new InformToastMessage(
                        Guid.NewGuid(),
                        "Information",
                        renrelio.vbecs.UI.Resources.Resources.Messages.PendingOperationsWarning)));
                return false;
            }

            if (IsDirty)
            {
                // OK means discard the unsaved edits and continue; Cancel (the default) keeps the
                // user on the page.
                if (renrelio.vbecs.Control.DialogService.DialogService.Instance.ShowMessageBox(renrelio.vbecs.UI.Resources.Resources.Messages.UncompletedOperationsWarning,
                        "Warning",
                        MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.Cancel) ==
                    MessageBoxResult.OK)
                {
                    return true;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Is async void, so callers cannot await it and a rethrown exception goes to the
        /// synchronization context. Each early exit clears IsRefreshing so IsBusy does not stay
        /// true.
        /// </summary>
        private async void do_refresh_model(Guid? id)
        {
            IsRefreshing = true;

            var usersPrincipalsResponse = await _usersPrincipalsService.GetWindowsUsersAsync();

            if (usersPrincipalsResponse.Response.HasException)
            {
                IsRefreshing = false;
                return;
            }

            // Principals are loaded first because both branches of refresh_view_models filter
            // them.
            _usersPrincipals = usersPrincipalsResponse.Result;

            // A null id means the user is undefined: no record is loaded and the rebuild shows the
            // define editor.
            if (id == null)
            {
                _model = null;
                Application.Current.Dispatcher.Invoke(refresh_view_models);
                return;
            }

            // Syncs the stored user with _vistaUser's DUZ, name and division codes before loading,
            // so the loaded record reflects them.
            var syncResponse =
                await
                    _userService.ExecuteAsync(
                        s =>
                            s.Handle(new SyncUserWithVistADataCommand(id.Value, new byte[] {},
                                _vistaUser.Duz, _vistaUser.Name, _vistaUser.DivisionCodes)));

            if (syncResponse.Response.HasException)
            {
                IsRefreshing = false;
                return;
            }

            var userResponse =
                await
                    _userService.ExecuteAsync(s => s.GetUserForAdministration(id.Value, _vistaUser));

            if (userResponse.Response.HasException)
            {
                IsRefreshing = false;
                return;
            }
            // _model is replaced only after every call has succeeded, so a failed refresh keeps
            // the previous record.
            _model = userResponse.Result;
            try
            {
                // Runs the rebuild on the UI thread, which owns the bound collection.
                Application.Current.Dispatcher.Invoke(refresh_view_models);
            }
            catch
            {
                // Clears the flag before rethrowing so a failed rebuild does not leave the page
                // blocked as busy.
                IsRefreshing = false;
                throw;
            }
        }

        /// <summary>
        /// Resets the editors and adds "VisitedId" with _id to the navigation parameters.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            InnerViewModels.ForEach(x => x.Reset());
            navigationContext.Parameters.Add("VisitedId", _id);
        }

        public void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            // Lets Prism continue or cancel navigation using the same busy and dirty checks as the
            // other actions.
            continuationCallback(can_leave_page());
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true makes Prism reuse this instance for any navigation to the view;
            // OnNavigatedTo then loads the new user.
            return true;
        }

        /// <summary>
        /// Reloads the current user only when nothing is busy or unsaved edits are confirmed for
        /// discard.
        /// </summary>
        public void Refresh()
        {
            if (can_leave_page())
                do_refresh_model(_vbecsId);
        }

        public bool CanRefresh()
        {
            return true;
        }

        #region fields

        private readonly IServiceAdapter<IUsersService> _userService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IAppSettingsPresenter _appSettingsPresenter;
        private readonly IDivisionsPresenter _divisionsPresenter;
        private readonly UsersPresenter _usersPresenter;
        private readonly UsersPrincipalsService _usersPrincipalsService;
        /// <summary>
        /// Null while the user is undefined, and set only after a fully successful load.
        /// </summary>
        private UserEditDto _model;
        private VistaUserDto _vistaUser;
        private IList<UserRoleDto> _usersRoles;
        private IEnumerable<PrincipalDto> _usersPrincipals;
        private readonly IRegionManager _regionManager;
        private readonly INavigationBarPresenter _navigationBarPresenter;
        private readonly IUserContext _userContext;
        private ObservableCollection<IUpdateControlViewModel> _innerViewModels;
        private string _name;
        private bool _isRefreshing;
        private string _description;
        private Model.UserStateEnum _state;
        /// <summary>
        /// The presenter's key for the user; it stays the same while _vbecsId changes.
        /// </summary>
        private Guid _id;
        /// <summary>
        /// Id of the user's record in _userService; null means undefined, and it may change after
        /// define or remapping.
        /// </summary>
        private Guid? _vbecsId;

        #endregion
    }
}
