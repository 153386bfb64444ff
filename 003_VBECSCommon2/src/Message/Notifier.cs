using System;
using System.Collections.Generic;

namespace VBECS.Common2.Message
{
    public interface INotifier
    {
        void AddWarning(BusinessWarningEnum code, string message);
    }

    /// <summary>
    /// Collects the warnings of the service call running on the current thread; the service adapter
    /// takes them into the response envelope when the call returns.
    /// </summary>
    public class Notifier : INotifier
    {
        [ThreadStatic]
        private static List<BusinessWarning> _warnings;

        public void AddWarning(BusinessWarningEnum code, string message)
        {
            (_warnings ?? (_warnings = new List<BusinessWarning>())).Add(new BusinessWarning(code, message));
        }

        public static IList<BusinessWarning> TakeWarnings()
        {
            var warnings = _warnings ?? new List<BusinessWarning>();
            _warnings = null;
            return warnings;
        }
    }
}
