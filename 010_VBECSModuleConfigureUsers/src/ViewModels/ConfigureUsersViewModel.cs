/*
 * Loads, reconciles and lists the users that can be administered, then opens a selected user's
 * detail page. Refresh fetches roles, VistA users and Windows accounts, and asks the users service
 * to merge them. It then undefines VBECS users that lost their VistA or Windows match, pushes
 * changed account names back to the server, and shows a toast naming the users it undefined. On
 * the UI thread, the merged rows become Users, which is shared with UsersPresenter. A sorted,
 * filtered collection view over them is driven by ListFilter and SearchData. OnSelectCommand
 * navigates to UserView with the selected row's id and the cached roles.
 */
namespace VBECS.Module.ConfigureUsers.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Input;
    using Common2.Dto.ClientContext;
    using Common2.ServiceContract;
    using Common2.Message;
    using ClientDomain.ViewModels;
    using Contract.Events;
    using Contract.Extensions;
    using Contract.Interfaces;
    using Contract.Models.ToastMessage;
    using Microsoft.Practices.ObjectBuilder2;
    using Presenters;
    using Prism.Commands;
    using Prism.Events;
    using Prism.Logging;
    using Prism.Mvvm;
    using Prism.Regions;
    using Common2.Dto.User;
    using Services;
    using Model;
    using Common2.Dto.VistALink;

    /// <summary>
    /// Reused by Prism for every navigation to this view, because IsNavigationTarget always returns
    /// true, so its state persists between visits.
    /// </summary>
    public class ConfigureUsersViewModel : BindableBase, IRefresh, INavigationAware
    {
        #region Construction and Destruction

        /// <summary>
        /// The constructor starts loading at once. Refresh is async void, so construction returns
        /// before any data arrives, and IsBusy stays true until the load ends.
        /// </summary>
        public ConfigureUsersViewModel(
            IServiceAdapter<IUsersService> usersService,
            IServiceAdapter<IVistALinkService> vistaService,
            UsersPrincipalsService usersPrincipalsService,
            UsersPresenter usersPresenter,
            IRegionManager regionManager,
            IEventAggregator eventAggregator,
            ILoggerFacade logger)
        {
            _usersPresenter = usersPresenter;
            _usersPrincipalsService = usersPrincipalsService;
            _usersService = usersService;
            _vistaService = vistaService;
            this._regionManager = regionManager;
            this._eventAggregator = eventAggregator;
            this._logger = logger;

            SelectListItemCommand = new DelegateCommand(OnSelectCommand);

            // The list filter starts at Defined. Its change callback refreshes the view. The
            // null-conditional call is needed because _itemsView is only created after the first
            // successful load.
            ListFilter = new SelectListItemViewModel<ListFilterEnum>(ListFilterEnum.Defined, (filter) => { _itemsView?.Refresh(); });

            this.Refresh();

        }

        #endregion

        #region Commands and Command Support Methods

        private void OnSelectCommand()
        {
            // The roles list is passed along so the detail page does not have to load it again.
            // The selection is null when the filter or the search leaves no user, and then
            // nothing is opened.
            if (ListItemViewModelSelected == null) return;
            var navigationParameters = new NavigationParameters() { { "id", ListItemViewModelSelected.Id }, { "roles", _usersRoles } };
            this._regionManager.RequestNavigate("VbecsAdmin.ConfigurationSectionRegion", new Uri("UserView", UriKind.Relative), (nr) =>
            {
                // We handle ugly junk that shouldn't happen, which may not be readable by the user.
                if (nr.Error != null)
                {
                    _logger.Log(nr.Error.Message, Category.Exception, Priority.Medium);
                    _eventAggregator.GetEvent<AddToastMessageEvent>()
                    .Publish(new AddToastMessageEventPayload(new ErrorToastMessage(Guid.NewGuid(),
                        title: "Error",
                        message: string.Format(Resources.Messages.CantNavigate, ListItemViewModelSelected.DisplayName) + nr.Error.Message)));
                }
            }, navigationParameters);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Roles from the last successful Refresh. They are handed to the detail page in the
        /// navigation parameters.
        /// </summary>
        IList<UserRoleDto> _usersRoles;
        IList<UserListItemViewModel> _users;

        public SelectListItemViewModel<ListFilterEnum> ListFilter { get; }

        /// <summary>
        /// List of users presented to the user.
        /// </summary>
        public IList<UserListItemViewModel> Users
        {
            get { return _users; }
            set
            {
                // SetProperty raises a change only when the reference differs, but the presenter
                // is updated on every set.
                SetProperty(ref _users, value);

                // One view is shared by all communicating classes
                _usersPresenter.Users = _users;
            }
        }

        /// <summary>
        /// Command that selects the visited user from the user list of buttons.
        /// </summary>
        public ICommand SelectListItemCommand
        {
            get;
        }

        private UserListItemViewModel _listItemViewModelSelected;
        /// <summary>
        /// The user view model that should be visited once clicked.
        /// </summary>
        public UserListItemViewModel ListItemViewModelSelected
        {
            get { return _listItemViewModelSelected; }
            set { SetProperty(ref _listItemViewModelSelected, value); }
        }

        private bool _isBusy;
        /// <summary>
        /// When the view is requesting data, this will be true.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }

        private bool _isEnabledForFocus;
        /// <summary>
          /// This is used to prevent a requirement to change focus to access this view's popup navigation.
          /// </summary>
        public bool IsEnabledForFocus
        {
            get { return _isEnabledForFocus; }
            set { SetProperty(ref _isEnabledForFocus, value); }
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // A VisitedId parameter marks a return to this view, so the filter is re-applied in
            // case the visited user's state changed.
            if (navigationContext.Parameters.Any(x => x.Key == "VisitedId"))
            {
                _itemsView.Refresh();
            }
        }

        #endregion

        #region IRegionMemberLifetime

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true makes Prism reuse this instance instead of creating a new one for
            // each navigation.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            
        }

        #endregion

        #region IRefresh

        public bool CanRefresh()
        {
            // Refresh is always allowed, even while a load is still running.
            return true;
        }

        #endregion

        #region Search Filter
        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);
            // A change to SearchData re-runs ItemListFilters over every row. BindableBase raises
            // this only when the value actually changes.
            if (args.PropertyName == nameof(SearchData))
            {
                _itemsView.Refresh();
            }
        }

        private string _searchData = string.Empty;
        public string SearchData
        {
            get
            {
                return _searchData;
            }
            set
            {
                this.SetProperty(ref _searchData, value);
            }
        }
        #endregion

        #region Methods

        public async void Refresh()
        {
            // Each early return below clears IsBusy and leaves the previously shown Users
            // unchanged.
            IsBusy = true;

            // Roles are requested first, but their failure is checked only after the user list
            // loads. Any failure in roles, VistA users, Windows users or the merged list ends the
            // load with nothing replaced.
            var usersRoles = await _usersService.ExecuteAsync((s) => s.GetUsersRoles());
            var vistaUsers = await _vistaService.ExecuteAsync((s) => s.GetUsers());
            if (vistaUsers.Response.HasException)
            {
                IsBusy = false;
                return;
            }

            var windowsUsers = await _usersPrincipalsService.GetWindowsUsersAsync();
            if (windowsUsers.Response.HasException)
            {
                IsBusy = false;
                return;
            }

            // The server merges the VistA and Windows lists into administration rows. In these
            // rows, UserAttributes is null for a user never defined in VBECS, and VistAUserName is
            // null when no VistA account matched.
            var users = await _usersService.ExecuteAsync((s) => s.GetUsersForAdministration(vistaUsers.Result.ToList(), windowsUsers.Result.ToList()));
            if (users.Response.HasException)
            {
                IsBusy = false;
                return;
            }

            if (usersRoles.Response.HasException)
            {
                IsBusy = false;
                return;
            }
            _usersRoles = usersRoles.Result.ToList();

            // Each row gets a fresh Guid so it can be tracked in undefinedUsers and matched back
            // to allUsers. The ids are new on every Refresh.
            var allUsers = users.Result.Select(x => new { id = Guid.NewGuid(), data = x }).ToList();
            var undefinedUsers = new Dictionary<Guid, UserAdministrationDto>();

            // Remove defined users without corresponding vista users.
            allUsers.ToList().Where(m => m.data.UserAttributes != null && m.data.VistAUserName == null)
                .ForEach(i =>
                {
                    // Looping over the ToList copy lets this step remove rows from allUsers.
                    // Removed rows have no VistA account, so they never appear in the list; the
                    // next step adds rows that stay listed.
                    undefinedUsers.Add(i.id, i.data);
                    allUsers.Remove(i);
                });

            // Undefine defined users without corresponding windows users.
            allUsers.Where(m => m.data.UserAttributes != null && !windowsUsers.Result.Any(w =>
                                   w.LogonName.Equals(m.data.UserAttributes.UserNTLoginID, StringComparison.OrdinalIgnoreCase)))
                .ForEach(i => undefinedUsers.Add(i.id, i.data));

            // Attempt to undefine them.
            var undefineResults = await _usersService.ExecuteAsync(undefinedUsers.Select(u => u.Value.UserAttributes.Id).ToDictionary(id => id, id => new Func<IUsersService, DtoUnassigned>(s => s.Handle(new Common2.Dto.User.UndefineUserCommand(id, new byte[0])))));
            // undefineResults is keyed by each VBECS user Id. failedUndefining is a deferred
            // query, so every Contains below re-scans the results for calls that raised an
            // exception.
            var failedUndefining = undefineResults.Where(x => x.Value.Response.HasException).Select(x => x.Key);

            // Lists the offline VistA names of users undefined because no VistA account matched.
            // Users whose undefine call failed are left out.
            var notMatchingVistAUserMessage = string.Join(Environment.NewLine, undefinedUsers
                .Where(m => m.Value.UserAttributes != null
                    && !failedUndefining.Contains(m.Value.UserAttributes.Id)
                    && m.Value.VistAUserName == null).Select(x => x.Value.UserAttributes.VistAUserNameOffline));

            // Lists the VistA names of users undefined because no Windows logon matched
            // case-insensitively. For example, a login DOM\jdoe absent from the Windows list puts
            // that user's VistA name here if the call succeeded.
            var notMatchingWindowsUserMessage = string.Join(Environment.NewLine, undefinedUsers
                .Where(m => m.Value.UserAttributes != null
                    && !failedUndefining.Contains(m.Value.UserAttributes.Id)
                    && m.Value.VistAUserName != null
                    && !windowsUsers.Result.Any(w => w.LogonName.Equals(m.Value.UserAttributes.UserNTLoginID, StringComparison.OrdinalIgnoreCase)))
                .Select(x => x.Value.VistAUserName));

            // Display the user list to the UI.
            var listItems = allUsers.Select(x =>
            {
                // Undefined or never-defined rows show only their VistA account; a row whose undefine
                // call failed stays defined. Single throws if no VistA user, or more than one, has
                // the row's Duz.
                if ((undefinedUsers.ContainsKey(x.id) && !failedUndefining.Contains(x.data.UserAttributes.Id)) || x.data.UserAttributes == null)
                    return new UserListItemViewModel(null, vistaUsers.Result.Single(v => v.Duz == x.data.Duz), null);
                // A defined row here has a Windows match unless its undefine call failed, and then
                // it shows no Windows account. SingleOrDefault still throws if two Windows logons
                // differ only by case.
                return new UserListItemViewModel(x.data.UserAttributes, vistaUsers.Result.Single(v => v.Duz == x.data.Duz), windowsUsers.Result.SingleOrDefault(w => w.LogonName.Equals(x.data.UserAttributes.UserNTLoginID, StringComparison.OrdinalIgnoreCase)));
            }).ToList();

            // Send updates to the correct account names to the server.
            await _usersService.ExecuteAsync(listItems.Where(u => u.IsOutOfSyncWithAd == true).ToDictionary(u => u.VbecsId.Value, u => new Func<IUsersService, DtoUnassigned>(s => s.Handle(new SyncWithAdRecordCommand(u.VbecsId.Value, new byte[0], u.Email, u.Name)))));

            // Focus is not bound to the UI thread, so it can interfere with UI changes when performing them from a wait thread.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                // The toast appears only if at least one list is non-empty. Each section is a
                // header line followed by one name per line, and an empty list contributes
                // nothing.
                if (notMatchingVistAUserMessage != string.Empty || notMatchingWindowsUserMessage != string.Empty)
                    _eventAggregator.GetEvent<AddToastMessageEvent>()
                    .Publish(new AddToastMessageEventPayload(new InformToastMessage(Guid.NewGuid(),
                        title: "Information",
                        message:
                        (notMatchingVistAUserMessage == string.Empty ? string.Empty : (Resources.Messages.TheFollowingVBECSUsersWhereUndefinedNotMatchingVistAUser + Environment.NewLine + notMatchingVistAUserMessage + Environment.NewLine + Environment.NewLine))
                        +
                        (notMatchingWindowsUserMessage == string.Empty ? string.Empty : (Resources.Messages.TheFollowingVBECSUsersWhereUndefinedNotMatchingWindowsUser + Environment.NewLine + notMatchingWindowsUserMessage)))));

                // Users must be set before CreateFilters, because the view is built over the
                // current _users collection.
                Users = listItems.ToObservableCollection();
                IsEnabledForFocus = true;
                CreateFilters();
                // The filter and search are reset only after the new view exists, so any refresh
                // they trigger acts on it. Clearing SearchData raises a change only if it held
                // text.
                ListFilter.Reset();
                SearchData = "";
                // IsBusy is cleared last, after the list, filters and selection are in place.
                IsBusy = false;
            });
        }

        private ICollectionView _itemsView;

        private void CreateFilters()
        {
            // GetDefaultView returns the view WPF shares for this collection, so the sort and
            // filter apply to every binding to Users.
            _itemsView = CollectionViewSource.GetDefaultView(_users);
            _itemsView.SortDescriptions.Clear();
            _itemsView.SortDescriptions.Add(new SortDescription(nameof(UserListItemViewModel.DisplayName), ListSortDirection.Ascending));

            _itemsView.Filter += ItemListFilters;
            // The first row after sorting and filtering becomes the selection. With the default
            // Defined filter, that is the alphabetically first defined user.
            ListItemViewModelSelected = GetFirstElementFromView();
        }

        private bool ItemListFilters(object item)
        {
            var itemModel = item as UserListItemViewModel;

            // Rows of any other type are hidden.
            if (itemModel == null)
                return false;

            var passesListFilter = false;

            // A filter value not handled below leaves passesListFilter false and hides the row.
            switch (ListFilter.SelectedField.Data)
            {
                case ListFilterEnum.All:
                    passesListFilter = true;
                    break;

                case ListFilterEnum.Defined:
                    passesListFilter = itemModel.State == UserStateEnum.Defined;
                    break;

                case ListFilterEnum.Undefined:
                    passesListFilter = itemModel.State == UserStateEnum.Undefined;
                    break;
            }

            if (!passesListFilter)
            {
                return false;
            }

            // An empty search shows every row that passed the list filter.
            if (string.IsNullOrEmpty(SearchData))
            {
                return true;
            }

            // The search text joins the display name with the Windows logon and account name, when
            // there is a Windows account, so a match in any of them keeps the row.
            string data = itemModel.DisplayName;
            if (itemModel.WindowsAccount != null)
            {
                data += Environment.NewLine + itemModel.WindowsAccount.LogonName;
                data += Environment.NewLine + itemModel.WindowsAccount.Name;
            }

            // This is a case-insensitive substring test in the invariant culture. For example,
            // "smi" matches a DisplayName of "Smith, J".
            return CultureInfo.InvariantCulture.CompareInfo.IndexOf(data, SearchData, CompareOptions.IgnoreCase) >= 0;
        }

        private UserListItemViewModel GetFirstElementFromView()
        {
            var viewEnumerator = _itemsView.GetEnumerator();
            // The result of MoveNext is ignored. If reading Current then throws
            // InvalidOperationException, null is returned, which OnSelectCommand treats as nothing
            // to open.
            viewEnumerator.MoveNext();
            try
            {
                return (UserListItemViewModel)viewEnumerator.Current;
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        #endregion

        #region Data Members
        private readonly IServiceAdapter<IUsersService> _usersService;
        private readonly IServiceAdapter<IVistALinkService> _vistaService;
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly ILoggerFacade _logger;
        /// <summary>
        /// Supplies the Windows accounts that defined users are matched against by login name.
        /// </summary>
        private readonly UsersPrincipalsService _usersPrincipalsService;
        /// <summary>
        /// Receives the same Users list, so other classes work on this list instead of a copy.
        /// </summary>
        private readonly UsersPresenter _usersPresenter;
        #endregion
    }
}
