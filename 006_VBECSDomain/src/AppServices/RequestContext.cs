using VBECS.Common2.Message;

namespace VBECS.Domain.AppServices
{
    public interface IRequestContext
    {
        INotifier Notifier { get; }
    }

    /// <summary>
    /// The Notifier keeps the warnings of the call running on the current thread, so one context serves every call.
    /// </summary>
    public class RequestContext : IRequestContext
    {
        public INotifier Notifier { get; } = new Notifier();
    }
}
