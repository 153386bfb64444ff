/*
 * Writes each Prism log entry as one trace line, for example "Debug (Low): text".
 */
using System.Diagnostics;
using Prism.Logging;

namespace VBECS.AdminShell
{
    public class TraceLogger : ILoggerFacade
    {
        public void Log(string message, Category category, Priority priority)
        {
            Trace.WriteLine(string.Format("{0} ({1}): {2}", category, priority, message));
        }
    }
}
