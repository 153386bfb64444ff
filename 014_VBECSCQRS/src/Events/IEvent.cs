namespace VBECS.CQRS.Events
{
    /// <summary>
    /// Marks a domain event.
    /// </summary>
    public interface IEvent
    {
    }
}
