/*
 * Declares a contract for consumers of messages of type T.
 */
namespace VBECS.CQRS.Messages
{
    public interface IHandler<in T>
    {
        void Handle(T @event);
    }
}
