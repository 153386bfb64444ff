/*
 * Runs calls against one in-process service instance and wraps each outcome in a response
 * envelope. Execute collects the call's result, any exception it throws and the warnings raised
 * meanwhile into a DtoResponse. It passes that response to the optional report callback when there
 * is something to show. The async overloads run Execute on the thread pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VBECS.Common2.Message;

namespace VBECS.Common2.ServiceContract
{
    /// <summary>
    /// In-process adapter: holds the service instance and runs each call on it.
    /// </summary>
    public class ServiceAdapter<TService> : IServiceAdapter<TService>
    {
        private readonly TService _service;
        private readonly Action<DtoResponse> _report;

        public ServiceAdapter(TService service, Action<DtoResponse> report = null)
        {
            _service = service;
            _report = report;
        }

        public IDtoResponseEnvelop<TResult> Execute<TResult>(Func<TService, TResult> call, bool showError = true)
        {
            TResult result = default(TResult);
            Exception exception = null;
            // The first result is dropped so that warnings left over from earlier work are not
            // added to this call's response.
            Notifier.TakeWarnings();
            try
            {
                result = call(_service);
            }
            catch (Exception e)
            {
                exception = e;
            }
            var response = new DtoResponse(exception, Notifier.TakeWarnings());
            // A refused command always reaches the user; showError governs its warnings and a query's report.
            bool commandRefused = response.HasException && typeof(TResult) == typeof(DtoUnassigned);
            // Example: a command (TResult is DtoUnassigned) that throws with showError false is
            // still reported, while a query that throws with showError false is only returned in
            // the envelope.
            if ((showError || commandRefused) && _report != null && (response.HasException || response.Warnings.Any()))
                _report(response);
            return new DtoResponseEnvelop<TResult>(result, response);
        }

        public Task<IDtoResponseEnvelop<TResult>> ExecuteAsync<TResult>(Func<TService, TResult> call, bool showError = true)
        {
            return Task.Run(() => Execute(call, showError));
        }

        public async Task<IDictionary<TKey, IDtoResponseEnvelop<TResult>>> ExecuteAsync<TKey, TResult>(IDictionary<TKey, Func<TService, TResult>> calls, bool showError = true)
        {
            var results = new Dictionary<TKey, IDtoResponseEnvelop<TResult>>();
            // Each call is awaited before the next starts, in the dictionary's order; Execute
            // catches the call's exceptions, so a failing call still gives its key an envelope.
            foreach (var call in calls)
                results[call.Key] = await ExecuteAsync(call.Value, showError);
            return results;
        }
    }
}
