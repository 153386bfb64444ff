namespace VBECS.Common2.ClientContext
{
    /// <summary>
    /// The signed-on user of the client and the environment it runs in.
    /// </summary>
    public interface IUserContext
    {
        IVbecsEnvironment VbecsEnvironment { get; }
    }

    public interface IVbecsEnvironment
    {
        string AdminUserGuideUrl { get; }

        string UsersAdGroupName { get; }
    }
}
