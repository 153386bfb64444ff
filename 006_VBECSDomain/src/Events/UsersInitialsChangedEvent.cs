/*
 * A domain event for a change of a user's initials; Flatten copies the id and the new initials
 * into the inherited Args.
 */
using System;
using VBECS.Domain.Helpers.Domain;

namespace VBECS.Domain.Events
{
    public class UsersInitialsChangedEvent : DomainEvent
    {
        public UsersInitialsChangedEvent(Guid id, string newUserInitials)
        {
            Id = id;
            NewUserInitials = newUserInitials;
        }

        public Guid Id { get; }
        public string NewUserInitials { get; }

        public override void Flatten()
        {
            Args["Id"] = Id;
            Args["NewUserInitials"] = NewUserInitials;
        }
    }
}
