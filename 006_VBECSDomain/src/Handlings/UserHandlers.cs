/*
 * Rejects a change of a user's initials when another user already has the new initials, by
 * throwing a field-level BusinessException. Nothing is written, so the handler serves only as a
 * validation step.
 */
using System.Linq;
using VBECS.CQRS.Messages;
using VBECS.Domain.AppServices;
using VBECS.Domain.Events;
using VBECS.Domain.RepositoryContracts;

namespace VBECS.Domain.Handlings
{
    public class UserHandlers : IHandler<UsersInitialsChangedEvent>
    {
        private readonly IVbecsUserRepository _vbecsUserRepository;
        private readonly IRequestContext _requestContext;

        public UserHandlers(IVbecsUserRepository vbecsUserRepository, IRequestContext requestContext)
        {
            _vbecsUserRepository = vbecsUserRepository;
            _requestContext = requestContext;
        }

        public void Handle(UsersInitialsChangedEvent @event)
        {
            // Excluding the user's own Id lets a user keep their current initials. SingleOrDefault
            // throws if two other users already share the initials.
            var user = _vbecsUserRepository.GetUsersForAdministration(null).SingleOrDefault(x => x.UserAttributes.Id != @event.Id && x.Initials == @event.NewUserInitials);

            if (user != null)
                throw new Common2.Message.BusinessException(Common2.Message.BusinessExceptionEnum.FieldLevelValidation, "These initials are already taken my another user");
        }
    }
}
