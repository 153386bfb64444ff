using System;
using System.IO;
using System.Linq;
using Unity;
using VBECS.AdminShell;
using Xunit;

namespace VBECS.Tests.Shell
{
    public class CompositionTests
    {
        [Fact]
        public void Composition_resolves_every_constructor_dependency_of_the_modules_and_their_view_models()
        {
            var container = Composition.Compose(new ShellSettings
            {
                DbProvider = "MySqlConnector",
                VistADataFile = Path.Combine(AppContext.BaseDirectory, "vista.xml"),
                UsersAdGroupName = "VBECS Users"
            });
            var resolvedByTheContainer = new[]
            {
                typeof(Module.ConfigureInterfaces.ConfigureInterfacesModule), typeof(Module.ConfigureInterfaces.ViewModels.InterfacesListViewModel),
                typeof(Module.ConfigureInterfaces.ViewModels.InterfaceViewModel),
                typeof(Module.ConfigureUsers.ConfigureUsersModule), typeof(Module.ConfigureUsers.ViewModels.ConfigureUsersViewModel),
                typeof(Module.ConfigureUsers.ViewModels.UserViewModel),
                typeof(Module.ConfigureDivisions.ConfigureDivisionsModule), typeof(Module.ConfigureDivisions.ViewModels.ConfigureDivisionViewModel),
                typeof(Module.VistALinkConnect.VistALinkConnectModule), typeof(Module.VistALinkConnect.Service.VistALinkAuthenticationService),
                typeof(Module.VistALinkConnect.ViewModels.AccessVerifyViewModel), typeof(Module.VistALinkConnect.ViewModels.ChangeAccessVerifyViewModel)
            };

            var dependencies = resolvedByTheContainer.SelectMany(t => t.GetConstructors().Single().GetParameters()).Select(p => p.ParameterType).Distinct();

            foreach (var dependency in dependencies)
                Assert.NotNull(container.Resolve(dependency));
        }
    }
}
