/*
 * A single shared LogManager exposes a LoggerLocator. Each GetLogger call on it creates a new
 * TraceLogger. Every logger reports errors through Trace.TraceError, prefixed with the name it was
 * given.
 */
using System;
using System.Diagnostics;

namespace VBECS.Shared.AppServices
{
    public interface ILogger
    {
        void Error(Exception exception);
    }

    /// <summary>
    /// Hands out named loggers; they write to the trace listeners of the process.
    /// </summary>
    public class LogManager
    {
        private static readonly LogManager _instance = new LogManager();

        public static LogManager Instance()
        {
            return _instance;
        }

        public LoggerLocator LoggerLocator { get; } = new LoggerLocator();
    }

    public class LoggerLocator
    {
        /// <summary>
        /// Uses the type's full name, so a logger for LogManager is named
        /// VBECS.Shared.AppServices.LogManager.
        /// </summary>
        public ILogger GetLogger(Type type)
        {
            return GetLogger(type.FullName);
        }

        public ILogger GetLogger(string name)
        {
            return new TraceLogger(name);
        }

        private class TraceLogger : ILogger
        {
            private readonly string _name;

            public TraceLogger(string name)
            {
                _name = name;
            }

            public void Error(Exception exception)
            {
                // The {1} slot formats the exception through ToString, so its message and stack
                // trace follow the logger name.
                Trace.TraceError("{0}: {1}", _name, exception);
            }
        }
    }
}
