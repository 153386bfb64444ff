using System;
using System.Collections.Generic;
using VBECS.Common2.Dto.User;
using VBECS.Common2.Message;
using VBECS.Domain.AppServices;
using VBECS.Domain.Events;
using VBECS.Domain.Handlings;
using VBECS.Domain.RepositoryContracts;
using Xunit;

namespace VBECS.Tests.Server
{
    // The port rules of ServiceHandlers run through the interfaces service (Interfaces tests).
    public class HandlersTests
    {
        private class Users : IVbecsUserRepository
        {
            public IEnumerable<UserAdministrationDto> GetUsersForAdministration(IList<string> duzs) => new[] { User("110", "DK"), User("220", "ML") };
        }

        private static UserAdministrationDto User(string duz, string initials) =>
            new UserAdministrationDto(null, duz, new AdminUserAttributes(new Guid(int.Parse(duz), 0, 0, new byte[8]), null, null, initials, true, null, null, null));

        [Fact]
        public void InitialsOfAnotherUser_Refused_OwnKept()
        {
            var dispatcher = new DomainEvents(new UserHandlers(new Users(), new RequestContext()));
            var ml = User("220", "ML").UserAttributes.Id;

            dispatcher.Raise(new UsersInitialsChangedEvent(ml, "ML"));
            var e = Assert.Throws<BusinessException>(() => dispatcher.Raise(new UsersInitialsChangedEvent(ml, "DK")));
            Assert.Equal("These initials are already taken my another user", e.Message);
        }
    }
}
