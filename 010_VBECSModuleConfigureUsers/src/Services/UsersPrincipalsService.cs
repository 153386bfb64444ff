/*
 * Reads the members of the directory group named by the environment's users group setting and
 * turns each into a PrincipalDto, on a thread-pool thread. Either way the caller gets a response
 * envelope. On success it holds the list and a response with no exception and no warnings. On
 * failure the data is null, the response holds the exception, and an error toast is published
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ActiveDirectory;
using Prism.Events;
using VBECS.Common2.ClientContext;
using VBECS.Common2.Dto.ClientContext;
using VBECS.Common2.Message;
using VBECS.Contract.Events;
using VBECS.Contract.Models.ToastMessage;

namespace VBECS.Module.ConfigureUsers.Services
{
    /// <summary>
    /// The Windows accounts of the VBECS users directory group.
    /// </summary>
    public class UsersPrincipalsService
    {
        private readonly IUserContext _userContext;
        private readonly IEventAggregator _eventAggregator;

        public UsersPrincipalsService(IUserContext userContext, IEventAggregator eventAggregator)
        {
            _userContext = userContext;
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// A failed lookup comes back in the envelope (HasException) and is shown as an error toast.
        /// </summary>
        public Task<IDtoResponseEnvelop<IEnumerable<PrincipalDto>>> GetWindowsUsersAsync()
        {
            // The directory query runs in Task.Run so that the calling thread is not held while
            // the group is read.
            return Task.Run<IDtoResponseEnvelop<IEnumerable<PrincipalDto>>>(() =>
            {
                try
                {
                    // The logon name is built as domain, backslash, then account name; for
                    // example, domain X and account jdoe give X\jdoe. Each principal gets a single
                    // role, which is the enum's default value.
                    var principals = DirectoryGroups.GetMembers(_userContext.VbecsEnvironment.UsersAdGroupName)
                        .Select(a => new PrincipalDto(a.DisplayName, new[] { default(UserRoles) }, a.Domain + "\\" + a.SamAccountName, a.Surname, a.GivenName, a.EmailAddress, a.Description))
                        .ToList();
                    return new DtoResponseEnvelop<IEnumerable<PrincipalDto>>(principals, new DtoResponse(null, new List<BusinessWarning>()));
                }
                catch (Exception e)
                {
                    // The toast is published from the worker thread before the failed envelope is
                    // returned.
                    _eventAggregator.GetEvent<AddToastMessageEvent>().Publish(new AddToastMessageEventPayload(
                        new ErrorToastMessage(Guid.NewGuid(), "Error", "Windows users could not be read: " + e.Message, null, false, e)));
                    return new DtoResponseEnvelop<IEnumerable<PrincipalDto>>(null, new DtoResponse(e, new List<BusinessWarning>()));
                }
            });
        }
    }
}
