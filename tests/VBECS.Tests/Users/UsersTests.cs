using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Prism.Events;
using VBECS.Common2.Dto.ClientContext;
using VBECS.Common2.Dto.User;
using VBECS.Common2.Dto.VistALink;
using VBECS.Common2.Message;
using VBECS.Common2.ServiceContract;
using VBECS.Domain.AppServices;
using VBECS.Domain.Handlings;
using VBECS.LegacyRepository;
using VBECS.Module.ConfigureDivisions.Presenters;
using VBECS.Module.ConfigureUsers.Services;
using VBECS.Module.ConfigureUsers.ViewModels;
using VBECS.VistALinkRepository.Session;
using VistA;
using Xunit;

namespace VBECS.Tests.Users
{
    public class UsersTests
    {
        private static readonly Guid Keller = Guid.Parse("6a1f0c4e-1b7d-4c1e-9b3a-000000000110");
        private static readonly Guid Ortiz = Guid.Parse("6a1f0c4e-1b7d-4c1e-9b3a-000000000742");
        private static readonly Guid Gone = Guid.Parse("6a1f0c4e-1b7d-4c1e-9b3a-000000000990");
        private readonly ServiceAdapter<IUsersService> _users;
        private readonly List<VistaUserDto> _vistaUsers;
        private readonly List<PrincipalDto> _windowsUsers;
        private readonly VistALinkSession _session;

        public UsersTests()
        {
            Db.Configure();
            var repository = new VbecsUserRepository();
            _users = new ServiceAdapter<IUsersService>(new UsersService(repository, new DomainEvents(new UserHandlers(repository, new RequestContext()))));
            _session = new VistALinkSession(new VistAServer(Path.Combine(AppContext.BaseDirectory, "vista.xml")));
            new VistAAuthenticationService(_session).SignOn("KELLER1", "DANA1VERIFY");
            _vistaUsers = new VistALinkService(_session).GetUsers().ToList();
            _windowsUsers = new UsersPrincipalsService(new VBECS.AdminShell.UserContext(new VBECS.AdminShell.ShellSettings { UsersAdGroupName = "VBECS Users" }), new EventAggregator()).GetWindowsUsersAsync().Result.Result.ToList();
        }

        private List<UserAdministrationDto> list() => _users.Execute(s => s.GetUsersForAdministration(_vistaUsers, _windowsUsers)).Result.ToList();

        private AdminUserAttributes attributes(string duz) => list().Single(x => x.Duz == duz).UserAttributes;

        private VistaUserDto vista(string duz) => _vistaUsers.Single(x => x.Duz == duz);

        [Fact]
        public void User_list_merges_vista_users_with_vbecs_users()
        {
            var users = list();

            Assert.Equal(new[] { "110", "333", "520", "742", "990" }, users.Select(x => x.Duz).OrderBy(x => x));
            Assert.Equal("DK", users.Single(x => x.Duz == "110").UserAttributes.Initials);
            Assert.Null(users.Single(x => x.Duz == "742").UserAttributes);
            Assert.Null(users.Single(x => x.Duz == "990").VistAUserName);
            Assert.Equal("GONE,OLD", users.Single(x => x.Duz == "990").UserAttributes.VistAUserNameOffline);
            Assert.Contains(_windowsUsers, w => w.LogonName == @"VBECS\kellerd" && w.GivenName == "Dana" && w.SecondName == "Keller");
            Assert.Equal(7, _users.Execute(s => s.GetUsersRoles()).Result.Count());
        }

        [Fact]
        public void Undefine_and_sync_commands_reach_the_database()
        {
            var results = _users.ExecuteAsync(new Dictionary<Guid, Func<IUsersService, DtoUnassigned>>
            {
                { Gone, s => s.Handle(new UndefineUserCommand(Gone, new byte[0])) },
                { Keller, s => s.Handle(new SyncWithAdRecordCommand(Keller, new byte[0], "dk@vbecs.test", "Dana K")) },
            }).Result;
            var users = list();
            _users.Execute(s => s.Handle(new DefineVbecsUserCommand(Gone, new byte[0], new PrincipalDto("Old Gone", null, @"VBECS\goneo", "Gone", "Old", null, null), new VistaUserDto("990", "GONE,OLD", "OG"), "Old.Gone@vbecs.test", "OG")));
            _users.Execute(s => s.Handle(new SyncWithAdRecordCommand(Keller, new byte[0], "Dana.Keller@vbecs.test", "Dana Keller")));

            Assert.DoesNotContain(results.Values, r => r.Response.HasException);
            Assert.DoesNotContain(users, x => x.Duz == "990");
            Assert.Equal("Dana K", users.Single(x => x.Duz == "110").UserAttributes.Name);
            Assert.Equal("dk@vbecs.test", users.Single(x => x.Duz == "110").UserAttributes.Email);
            Assert.Equal("OG", attributes("990").Initials);
        }

        [Fact]
        public void Defining_a_user_reuses_the_record_of_his_windows_account()
        {
            var ortiz = _windowsUsers.Single(w => w.LogonName == @"VBECS\ortizm");
            var id = _users.Execute(s => s.FindGuidUserByLogonId(ortiz.LogonName)).Result.Value;
            var response = _users.Execute(s => s.Handle(new DefineVbecsUserCommand(id.Value, new byte[0], ortiz, vista("742"), ortiz.Email, "MO")));
            var defined = attributes("742");
            _users.Execute(s => s.Handle(new UndefineUserCommand(Ortiz, new byte[0])));

            Assert.False(response.Response.HasException);
            Assert.Equal(Ortiz, defined.Id);
            Assert.Equal("Marco Ortiz", defined.Name);
            Assert.Null(attributes("742"));
            Assert.Null(_users.Execute(s => s.FindGuidUserByLogonId(@"VBECS\coolg")).Result.Value);
        }

        [Fact]
        public void Initials_and_windows_mapping_commands_change_the_user()
        {
            _users.Execute(s => s.Handle(new AssignNewUserInitialsCommand(Keller, new byte[0], "DKX")));
            _users.Execute(s => s.Handle(new AssingUserWindowsMappingCommand(Keller, @"VBECS\smitha", "Anna Smith", "Anna.Smith@vbecs.test", new byte[0])));
            var changed = attributes("110");
            var edit = _users.Execute(s => s.GetUserForAdministration(Keller, vista("110"))).Result;
            _users.Execute(s => s.Handle(new AssignNewUserInitialsCommand(Keller, new byte[0], "DK")));
            _users.Execute(s => s.Handle(new AssingUserWindowsMappingCommand(Keller, @"VBECS\kellerd", "Dana Keller", "Dana.Keller@vbecs.test", new byte[0])));

            Assert.Equal("DKX", changed.Initials);
            Assert.Equal("Anna Smith", changed.Name);
            Assert.Equal(@"VBECS\smitha", edit.UserNTLoginID);
            Assert.Equal(@"VBECS\kellerd", attributes("110").UserNTLoginID);
        }

        [Fact]
        public void Divisional_access_and_vista_sync_commands_change_the_roles()
        {
            var user = vista("110");
            _users.Execute(s => s.Handle(new ChangeUserDivisionalAccessCommand(Keller, new byte[0], new List<UserDivisionRole> { new UserDivisionRole(UserRoleTypeEnum.Tech, null, "589A5", null) })));
            var changed = _users.Execute(s => s.GetUserForAdministration(Keller, user)).Result.DivisionRoles.ToList();
            _users.Execute(s => s.Handle(new SyncUserWithVistADataCommand(Keller, new byte[0], "110", "KELLER,DANA", new[] { "589" })));
            var synced = _users.Execute(s => s.GetUserForAdministration(Keller, user)).Result.DivisionRoles.ToList();

            Assert.Equal(new[] { UserRoleTypeEnum.Admin, UserRoleTypeEnum.Tech }, changed.Select(r => r.RoleId));
            Assert.Equal(new[] { "589", "589A5" }, changed.Select(r => r.DivisionCode));
            Assert.Equal(new[] { UserRoleTypeEnum.Admin, UserRoleTypeEnum.None }, synced.Select(r => r.RoleId));
        }

        [Fact]
        public void Divisional_access_view_model_saves_only_the_changed_role()
        {
            var presenter = new DivisionsPresenter(new ServiceAdapter<IDivisionsService>(new DivisionsService(new DivisionRepository())), new ServiceAdapter<IVistALinkService>(new VistALinkService(_session)));
            var model = _users.Execute(s => s.GetUserForAdministration(Keller, vista("110"))).Result;
            IList<UserDivisionRole> sent = null;
            var access = new DivisionalAccessViewModel(_users.Execute(s => s.GetUsersRoles()).Result, model.DivisionRoles, presenter,
                changed => !_users.Execute(s => s.Handle(new ChangeUserDivisionalAccessCommand(Keller, new byte[0], sent = changed))).Response.HasException, null, null);
            var row = access.DivisionRoles.Single(r => r.Division.DivisionCode == "589A5");

            row.SelectedRole = row.UserRoles.Single(r => r.Id == (int)UserRoleTypeEnum.Tech);
            Assert.True(access.IsDirty);
            ((ICommand)access.ActionCommand).Execute(null);
            SpinWait.SpinUntil(() => !access.IsBusy, 5000);
            var saved = _users.Execute(s => s.GetUserForAdministration(Keller, vista("110"))).Result.DivisionRoles.ToList();
            _users.Execute(s => s.Handle(new ChangeUserDivisionalAccessCommand(Keller, new byte[0], new List<UserDivisionRole> { new UserDivisionRole(UserRoleTypeEnum.None, null, "589A5", null) })));

            Assert.Equal("589A5", Assert.Single(sent).DivisionCode);
            Assert.False(access.IsDirty);
            Assert.Equal(new[] { UserRoleTypeEnum.Admin, UserRoleTypeEnum.Tech }, saved.Select(r => r.RoleId));
        }

        [Fact]
        public void Initials_of_another_user_are_refused_and_nothing_is_saved()
        {
            var response = _users.Execute(s => s.Handle(new AssignNewUserInitialsCommand(Keller, new byte[0], "LN")));

            Assert.IsType<BusinessException>(response.Response.Exception);
            Assert.Equal("DK", attributes("110").Initials);
        }

        [Fact]
        public void Validators_check_initials_and_email()
        {
            var initials = new UpdateInitialsViewModel("DK", "Initials", "Assign", null, null, null);
            var email = new UpdateEmailViewModel(null, "Email:", null, null, null);

            initials.Data = "";
            Assert.Equal(new[] { "Initials are required." }, initials.GetErrors("Data").Cast<object>().Select(e => e.ToString()));
            initials.Data = "ABCDEF";
            Assert.Equal(new[] { "Initials must be 2 to 5 characters long." }, initials.GetErrors("Data").Cast<object>().Select(e => e.ToString()));
            email.Data = "not an email";
            Assert.True(email.HasErrors);
            email.Data = "a.b@vbecs.test";
            Assert.False(email.HasErrors);
            Assert.Equal("Assign new user's Email", email.ActionName);
        }

        [Fact]
        public void Initials_field_is_dirty_resets_and_saves_through_its_action()
        {
            string saved = null;
            var initials = new UpdateInitialsViewModel("DK", "Initials", "Assign", vm => { saved = vm.Data; return true; }, null, null);

            initials.Data = "DA";
            Assert.True(initials.IsDirtyAndValid);
            initials.Reset();
            Assert.False(initials.IsDirty);
            initials.Data = "DB";
            ((ICommand)initials.ActionCommand).Execute(null);
            SpinWait.SpinUntil(() => !initials.IsBusy, 5000);

            Assert.Equal("DB", saved);
            Assert.False(initials.IsDirty);
        }

        [Fact]
        public void Define_user_view_model_picks_the_windows_account_of_the_vista_name()
        {
            var define = new DefineVbecsUserViewModel(_windowsUsers, vista("742"), "VBECS Users", (w, e, i) => true, "VBECS User", "Define");

            Assert.Equal(@"VBECS\ortizm", define.SelectWindowsUserVm.SelectedField.LogonName);
            Assert.Equal("Marco.Ortiz@vbecs.test", define.EmailVm.Data);
            Assert.Equal("MO", define.InitialsVm.Data);
            Assert.True(define.IsDirtyAndValid);
            define.InitialsVm.Data = "M";
            Assert.False(define.IsDirtyAndValid);
            define.Reset();
            Assert.Null(define.SelectWindowsUserVm.SelectedField);
            Assert.False(define.IsDirty);
        }
    }
}
