using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VBECS.Common2.Message;

namespace VBECS.Common2.ServiceContract
{
    /// <summary>
    /// Runs a call on a service and wraps its result in a response envelope; never throws.
    /// With showError, a failed call or its warnings are reported to the user.
    /// </summary>
    public interface IServiceAdapter<TService>
    {
        IDtoResponseEnvelop<TResult> Execute<TResult>(Func<TService, TResult> call, bool showError = true);

        Task<IDtoResponseEnvelop<TResult>> ExecuteAsync<TResult>(Func<TService, TResult> call, bool showError = true);

        Task<IDictionary<TKey, IDtoResponseEnvelop<TResult>>> ExecuteAsync<TKey, TResult>(IDictionary<TKey, Func<TService, TResult>> calls, bool showError = true);
    }
}
