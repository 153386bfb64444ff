/*
 * Holds the signed-in user's context and acts as its own environment. Its environment values are
 * copied from the settings at construction, and only VistAUser can change after that.
 */
using VBECS.Common2.ClientContext;
using VBECS.Common2.Dto.VistALink;

namespace VBECS.AdminShell
{
    public class UserContext : IUserContext, IVbecsEnvironment
    {
        public UserContext(ShellSettings settings)
        {
            UsersAdGroupName = settings.UsersAdGroupName;
            AdminUserGuideUrl = settings.AdminUserGuideUrl;
        }

        public IVbecsEnvironment VbecsEnvironment => this;

        public VistaUserDto VistAUser { get; set; }

        public string AdminUserGuideUrl { get; }

        public string UsersAdGroupName { get; }
    }
}
