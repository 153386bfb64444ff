using VBECS.Common2.Dto.VistALink;

namespace VBECS.Common2.ClientContext
{
    /// <summary>
    /// The signed-on user of the client and the environment it runs in.
    /// </summary>
    public interface IUserContext
    {
        IVbecsEnvironment VbecsEnvironment { get; }

        VistaUserDto VistAUser { get; set; }
    }

    public interface IVbecsEnvironment
    {
        string AdminUserGuideUrl { get; }

        string UsersAdGroupName { get; }
    }
}
