/*
 * Wraps a service call's result in a DtoResponse that holds any exception and the business
 * warnings. This is the form IServiceAdapter returns, so callers check HasException instead of
 * catching.
 */
using System;
using System.Collections.Generic;

namespace VBECS.Common2.Message
{
    public interface IDtoResponseEnvelop<out T>
    {
        DtoResponse Response { get; }

        /// <summary>
        /// Default when the call threw.
        /// </summary>
        T Result { get; }
    }

    public class DtoResponseEnvelop<T> : IDtoResponseEnvelop<T>
    {
        public DtoResponseEnvelop(T result, DtoResponse response)
        {
            Result = result;
            Response = response;
        }

        public DtoResponse Response { get; }

        public T Result { get; }
    }

    public class DtoResponse
    {
        /// <summary>
        /// Warnings is stored as given; Notifier.TakeWarnings yields an empty list rather than
        /// null.
        /// </summary>
        public DtoResponse(Exception exception, IList<BusinessWarning> warnings)
        {
            Exception = exception;
            Warnings = warnings;
        }

        /// <summary>
        /// HasException and Message are both derived from Exception; Message is null when no
        /// exception was set.
        /// </summary>
        public bool HasException => Exception != null;

        public Exception Exception { get; }

        public string Message => Exception?.Message;

        public IList<BusinessWarning> Warnings { get; }
    }
}
