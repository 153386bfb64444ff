/*
 * Checks the configure-users pages and the users service against the seeded users. The constructor
 * signs on through the VistA authentication adapter before reading the VistA users and Windows
 * accounts once. The list, attributes, vista, roles and open helpers then all reuse those two
 * lists. Toast texts published on the event aggregator are collected in _toasts, so a refusal the
 * page shows only as a toast can be asserted. Tests that save changes put the seed values back
 * afterwards, mostly in finally blocks through the users service commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Prism.Events;
using Unity;
using VBECS.AdminShell;
using VBECS.Common2.Dto.ClientContext;
using VBECS.Common2.Dto.User;
using VBECS.Common2.Dto.VistALink;
using VBECS.Common2.Message;
using VBECS.Common2.ServiceContract;
using VBECS.Contract.Events;
using VBECS.Contract.Interfaces;
using VBECS.Module.ConfigureUsers.Presenters;
using VBECS.Module.ConfigureUsers.Services;
using VBECS.Module.ConfigureUsers.ViewModels;
using Xunit;

namespace VBECS.Tests.Users
{
    /// <summary>
    /// The users pages through the container that Composition.Compose builds, as App does. The user's page
    /// (UserViewModel) is opened without its loaders, which are async void and reach WPF: OnNavigatedTo with
    /// do_refresh_model, and the list page's Refresh that fills the shared user list. The test hands the page
    /// what they leave (the user list, the page's user, the roles, the Windows accounts and the user's edit
    /// model, all read through the program's services) and runs the page's own build step, refresh_view_models.
    /// Where a page action's success starts do_refresh_model, its command is tested one level down, through
    /// the container's users service adapter.
    /// </summary>
    public class UsersTests
    {
        /// <summary>
        /// Seed VBECS users: Keller has DUZ 110, Ortiz 742 and Gone 990, as the commands below pair
        /// them.
        /// </summary>
        private static readonly Guid Keller = Guid.Parse("6a1f0c4e-1b7d-4c1e-9b3a-000000000110");
        private static readonly Guid Ortiz = Guid.Parse("6a1f0c4e-1b7d-4c1e-9b3a-000000000742");
        private static readonly Guid Gone = Guid.Parse("6a1f0c4e-1b7d-4c1e-9b3a-000000000990");
        /// <summary>
        /// One container per test instance, since xUnit builds one instance per test, so the
        /// UsersPresenter that open registers never carries into another test.
        /// </summary>
        private readonly IUnityContainer _container = Composition.Compose(Db.Settings);
        private readonly IServiceAdapter<IUsersService> _users;
        private readonly List<VistaUserDto> _vistaUsers;
        private readonly List<PrincipalDto> _windowsUsers;
        private readonly List<string> _toasts = new List<string>();

        public UsersTests()
        {
            _users = _container.Resolve<IServiceAdapter<IUsersService>>();
            _container.Resolve<IServiceAdapter<IVistAAuthenticationService>>().Execute(s => s.SignOn("KELLER1", "DANA1VERIFY"));
            _vistaUsers = _container.Resolve<IServiceAdapter<IVistALinkService>>().Execute(s => s.GetUsers()).Result.ToList();
            // The task from GetWindowsUsersAsync is waited on with .Result, and its own Result
            // holds the accounts.
            _windowsUsers = _container.Resolve<UsersPrincipalsService>().GetWindowsUsersAsync().Result.Result.ToList();
            // Collects every toast's message text in order of publication.
            _container.Resolve<IEventAggregator>().GetEvent<AddToastMessageEvent>().Subscribe(p => _toasts.Add(p.ToastMessage.Message));
        }

        /// <summary>
        /// Read fresh on each call, so asserts see what the last command saved.
        /// </summary>
        private List<UserAdministrationDto> list() => _users.Execute(s => s.GetUsersForAdministration(_vistaUsers, _windowsUsers)).Result.ToList();

        /// <summary>
        /// Single throws if the DUZ is not listed; UserAttributes is null for a VistA user with no
        /// VBECS record, e.g. 742.
        /// </summary>
        private AdminUserAttributes attributes(string duz) => list().Single(x => x.Duz == duz).UserAttributes;

        private VistaUserDto vista(string duz) => _vistaUsers.Single(x => x.Duz == duz);

        /// <summary>
        /// Keller's division roles, read with his VistA user 110.
        /// </summary>
        private List<UserDivisionRole> roles() => _users.Execute(s => s.GetUserForAdministration(Keller, vista("110"))).Result.DivisionRoles.ToList();

        private UserViewModel open(string duz)
        {
            // Rows skip users with no VistA name, such as 990, and pair each user with the Windows
            // account of the same NT login; SingleOrDefault yields null when there are no
            // attributes or no matching account.
            var rows = list().Where(u => u.VistAUserName != null).Select(u => new UserListItemViewModel(u.UserAttributes, vista(u.Duz),
                _windowsUsers.SingleOrDefault(w => w.LogonName == u.UserAttributes?.UserNTLoginID))).ToList();
            var row = rows.Single(r => r.Duz == duz);
            // Registered before the page is resolved, so the page gets these rows as its user
            // list.
            _container.RegisterInstance(new UsersPresenter { Users = rows });
            var page = _container.Resolve<UserViewModel>();
            // _model stays null for a user with no VBECS id, and for 742 that leaves
            // refresh_view_models building only the define view asserted below.
            foreach (var (field, value) in new (string, object)[] { ("_id", row.Id), ("_vbecsId", row.VbecsId), ("_vistaUser", row.VistAUser),
                ("_usersRoles", _users.Execute(s => s.GetUsersRoles()).Result.ToList()), ("_usersPrincipals", _windowsUsers),
                ("_model", row.VbecsId == null ? null : _users.Execute(s => s.GetUserForAdministration(row.VbecsId.Value, row.VistAUser)).Result) })
                typeof(UserViewModel).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, value);
            typeof(UserViewModel).GetMethod("refresh_view_models", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, null);
            return page;
        }

        [Fact]
        public void Users_service_lists_vista_users_with_their_vbecs_records_for_the_list_page()
        {
            var users = list();

            // Sorted before comparing, so the service's own order does not matter.
            Assert.Equal(new[] { "110", "333", "520", "742", "990" }, users.Select(x => x.Duz).OrderBy(x => x));
            Assert.Equal("DK", users.Single(x => x.Duz == "110").UserAttributes.Initials);
            Assert.Null(users.Single(x => x.Duz == "742").UserAttributes);
            // 990 has a VBECS record but no VistA name, and its name is kept offline as GONE,OLD.
            Assert.Null(users.Single(x => x.Duz == "990").VistAUserName);
            Assert.Equal("GONE,OLD", users.Single(x => x.Duz == "990").UserAttributes.VistAUserNameOffline);
            Assert.Contains(_windowsUsers, w => w.LogonName == @"VBECS\kellerd" && w.GivenName == "Dana" && w.SecondName == "Keller");
            Assert.Equal(7, _users.Execute(s => s.GetUsersRoles()).Result.Count());
        }

        [Fact]
        public void Users_service_undefines_and_syncs_with_the_windows_account_for_the_list_page()
        {
            // Both commands go through ExecuteAsync keyed by user id; Result waits for the task,
            // and each value's Response is checked for an exception below.
            var results = _users.ExecuteAsync(new Dictionary<Guid, Func<IUsersService, DtoUnassigned>>
            {
                { Gone, s => s.Handle(new UndefineUserCommand(Gone, new byte[0])) },
                { Keller, s => s.Handle(new SyncWithAdRecordCommand(Keller, new byte[0], "dk@vbecs.test", "Dana K")) },
            }).Result;
            // Read before the two commands that follow, so the asserts see Gone undefined and
            // Keller renamed.
            var users = list();
            // Defines Gone again with initials OG, putting 990's record back; the last assert
            // checks the redefined record is read.
            _users.Execute(s => s.Handle(new DefineVbecsUserCommand(Gone, new byte[0], new PrincipalDto("Old Gone", null, @"VBECS\goneo", "Gone", "Old", null, null), new VistaUserDto("990", "GONE,OLD", "OG"), "Old.Gone@vbecs.test", "OG")));
            // Puts back Keller's seed email and name.
            _users.Execute(s => s.Handle(new SyncWithAdRecordCommand(Keller, new byte[0], "Dana.Keller@vbecs.test", "Dana Keller")));

            Assert.DoesNotContain(results.Values, r => r.Response.HasException);
            Assert.DoesNotContain(users, x => x.Duz == "990");
            Assert.Equal("Dana K", users.Single(x => x.Duz == "110").UserAttributes.Name);
            Assert.Equal("dk@vbecs.test", users.Single(x => x.Duz == "110").UserAttributes.Email);
            Assert.Equal("OG", attributes("990").Initials);
        }

        [Fact]
        public void Page_of_an_undefined_user_offers_free_windows_accounts_picks_his_by_vista_name_and_its_define_refuses_initials_of_another_user()
        {
            var page = open("742");
            var define = Assert.IsType<DefineVbecsUserViewModel>(Assert.Single(page.InnerViewModels));

            // kellerd is missing because Keller holds it; on Keller's own page further down it is
            // offered.
            Assert.Equal(new[] { @"VBECS\coolg", @"VBECS\ortizm", @"VBECS\smitha" }, define.SelectWindowsUserVm.Fields.Select(f => f.LogonName).OrderBy(x => x));
            Assert.Equal(@"VBECS\ortizm", define.SelectWindowsUserVm.SelectedField.LogonName);
            Assert.Equal("Marco.Ortiz@vbecs.test", define.EmailVm.Data);
            Assert.Equal("MO", define.InitialsVm.Data);
            // Email and initials come prefilled from the chosen account, so the define view is
            // dirty and valid before any edit.
            Assert.True(define.IsDirtyAndValid);
            define.EmailVm.Data = "not an email";
            Assert.False(define.IsDirtyAndValid);
            define.EmailVm.Data = "m.o@vbecs.test";
            // LN passes the format checks; only the save refuses it as another user's initials.
            define.InitialsVm.Data = "LN";
            Assert.True(define.IsDirtyAndValid);
            Fields.Save(define, define.ActionCommand.Execute);

            // The refusal arrives only as a toast, nothing is saved, and the page still shows the
            // user as undefined.
            Assert.Contains("These initials are already taken my another user", _toasts);
            Assert.Null(attributes("742"));
            Assert.True(page.IsUndefinedInVbecs);
        }

        [Fact]
        public void Users_service_defines_again_the_kept_record_that_it_finds_by_the_windows_account()
        {
            // The page's define action finds the record the same way; its success starts the async void refresh.
            var ortiz = _windowsUsers.Single(w => w.LogonName == @"VBECS\ortizm");
            // Ortiz's kept record is found by his Windows logon although 742 currently has no
            // attributes.
            var found = _users.Execute(s => s.FindGuidUserByLogonId(ortiz.LogonName)).Result.Value;
            var response = _users.Execute(s => s.Handle(new DefineVbecsUserCommand(Ortiz, new byte[0], ortiz, vista("742"), ortiz.Email, "MO")));
            var defined = attributes("742");
            // Undefined again before the asserts run, so a failed assert cannot leave 742 defined.
            _users.Execute(s => s.Handle(new UndefineUserCommand(Ortiz, new byte[0])));

            Assert.Equal(Ortiz, found);
            Assert.False(response.Response.HasException);
            Assert.Equal(Ortiz, defined.Id);
            Assert.Equal("Marco Ortiz", defined.Name);
            Assert.Null(attributes("742"));
            // An account that no record holds returns null.
            Assert.Null(_users.Execute(s => s.FindGuidUserByLogonId(@"VBECS\coolg")).Result.Value);
        }

        [Fact]
        public void Initials_field_of_the_page_checks_saves_trimmed_and_refuses_initials_of_another_user()
        {
            var initials = open("110").InnerViewModels.OfType<UpdateInitialsViewModel>().Single();
            try
            {
                // Empty and six-character initials each give exactly one error; the allowed length
                // is 2 to 5.
                initials.Data = "";
                Assert.Equal(new[] { "Initials are required." }, initials.GetErrors("Data").Cast<string>());
                initials.Data = "ABCDEF";
                Assert.Equal(new[] { "Initials must be 2 to 5 characters long." }, initials.GetErrors("Data").Cast<string>());
                // Saved trimmed: " DKX " is stored as DKX and the field is no longer dirty.
                initials.Data = " DKX ";
                Fields.Save(initials, initials.ActionCommand.Execute);
                Assert.False(initials.IsDirty);
                Assert.Equal("DKX", attributes("110").Initials);

                // Another user's initials leave the field dirty and the stored value unchanged.
                initials.Data = "LN";
                Fields.Save(initials, initials.ActionCommand.Execute);
                Assert.True(initials.IsDirty);
                Assert.Equal("DKX", attributes("110").Initials);
            }
            finally
            {
                // Sets Keller's initials back to the seed DK.
                _users.Execute(s => s.Handle(new AssignNewUserInitialsCommand(Keller, new byte[0], "DK")));
            }
        }

        [Fact]
        public void Windows_account_field_of_the_page_offers_free_accounts_and_users_service_maps_the_user_to_another()
        {
            var windows = open("110").InnerViewModels.OfType<SelectPrincipalViewModel>().Single();

            // On Keller's own page his account kellerd is offered along with the free ones.
            Assert.Equal(new[] { @"VBECS\coolg", @"VBECS\kellerd", @"VBECS\ortizm", @"VBECS\smitha" }, windows.Fields.Select(f => f.LogonName).OrderBy(x => x));
            Assert.Equal(@"VBECS\kellerd", windows.SelectedField.LogonName);
            // The field's action succeeds into the async void refresh: its command and look-up one level down.
            try
            {
                // Mapping to smitha also takes that account's name, so Keller's name becomes Anna
                // Smith and the logon look-up returns Keller.
                _users.Execute(s => s.Handle(new AssingUserWindowsMappingCommand(Keller, @"VBECS\smitha", "Anna Smith", "Anna.Smith@vbecs.test", new byte[0])));
                Assert.Equal("Anna Smith", attributes("110").Name);
                Assert.Equal(Keller, _users.Execute(s => s.FindGuidUserByLogonId(@"VBECS\smitha")).Result.Value);
            }
            finally
            {
                // Maps Keller back to kellerd with the seed name and email.
                _users.Execute(s => s.Handle(new AssingUserWindowsMappingCommand(Keller, @"VBECS\kellerd", "Dana Keller", "Dana.Keller@vbecs.test", new byte[0])));
            }
        }

        [Fact]
        public void Divisional_access_field_of_the_page_saves_the_changed_role_and_users_service_drops_roles_of_divisions_vista_no_longer_gives()
        {
            var access = open("110").InnerViewModels.OfType<DivisionalAccessViewModel>().Single();
            var row = access.DivisionRoles.Single(r => r.Division.DivisionCode == "589A5");
            try
            {
                // Setting 589A5 to Tech marks the field dirty; saving clears it and the roles read
                // back as Admin then Tech.
                row.SelectedRole = row.UserRoles.Single(r => r.Id == (int)UserRoleTypeEnum.Tech);
                Assert.True(access.IsDirty);
                Fields.Save(access, access.ActionCommand.Execute);
                Assert.False(access.IsDirty);
                Assert.Equal(new[] { UserRoleTypeEnum.Admin, UserRoleTypeEnum.Tech }, roles().Select(r => r.RoleId));

                // The page's loader (async void) syncs the user with VistA first.
                _users.Execute(s => s.Handle(new SyncUserWithVistADataCommand(Keller, new byte[0], "110", "KELLER,DANA", new[] { "589" })));
                // The sync gives only 589, so 589A5's role drops to None while 589 keeps Admin.
                Assert.Equal(new[] { UserRoleTypeEnum.Admin, UserRoleTypeEnum.None }, roles().Select(r => r.RoleId));
            }
            finally
            {
                // Sets 589A5 back to None through the command.
                _users.Execute(s => s.Handle(new ChangeUserDivisionalAccessCommand(Keller, new byte[0], new List<UserDivisionRole> { new UserDivisionRole(UserRoleTypeEnum.None, null, "589A5", null) })));
            }
        }

        [Fact]
        public void Division_row_opens_a_division_of_the_database_but_not_one_only_in_vista()
        {
            // Division rows are built from the divisions presenter's list alone, with no user
            // data.
            var divisions = _container.Resolve<IDivisionsPresenter>().GetDivisionsAsync().Result;
            // Only the division is passed; the navigate command's CanExecute decides from it
            // alone.
            bool canOpen(string code) => new DivisionalAccessItemViewModel(divisions.Single(d => d.DivisionCode == code), null, null, null, null).NavigateToDivisionCommand.CanExecute(null);

            Assert.False(canOpen("589GB"));
            Assert.True(canOpen("589"));
        }
    }
}
