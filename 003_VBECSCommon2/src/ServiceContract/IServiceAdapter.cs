using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VBECS.Common2.Message;

namespace VBECS.Common2.ServiceContract
{
    /// <summary>
    /// Runs a call on a service and wraps its result in a response envelope; never throws.
    /// A refused command (DtoUnassigned) is always reported to the user; with showError, a failed query and warnings too.
    /// </summary>
    public interface IServiceAdapter<TService>
    {
        IDtoResponseEnvelop<TResult> Execute<TResult>(Func<TService, TResult> call, bool showError = true);

        Task<IDtoResponseEnvelop<TResult>> ExecuteAsync<TResult>(Func<TService, TResult> call, bool showError = true);

        Task<IDictionary<TKey, IDtoResponseEnvelop<TResult>>> ExecuteAsync<TKey, TResult>(IDictionary<TKey, Func<TService, TResult>> calls, bool showError = true);
    }
}
