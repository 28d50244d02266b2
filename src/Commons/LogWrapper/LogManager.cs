/*
 * Wraps each log4net logger in an adapter for the library's ILog. Classes then depend only on
 * ILog, while their output goes wherever the host configured log4net.
 */
using System;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper
{
    /// <summary>
    /// Hands the loggers on to log4net, which the host configures.
    /// </summary>
    public static class LogManager
    {
        /// <summary>
        /// Each call makes a new adapter, but log4net returns the same logger for the same type, so
        /// adapters for one type share it.
        /// </summary>
        public static ILog GetLogger(Type type)
        {
            return new Log4NetLogger(log4net.LogManager.GetLogger(type));
        }

        private sealed class Log4NetLogger : ILog
        {
            private readonly log4net.ILog _log;

            public Log4NetLogger(log4net.ILog log)
            {
                _log = log;
            }

            public void Debug(object message) => _log.Debug(message);

            public void Info(object message) => _log.Info(message);

            public void Warn(object message) => _log.Warn(message);

            public void Warn(object message, Exception exception) => _log.Warn(message, exception);

            public void WarnFormat(string format, params object[] args) => _log.WarnFormat(format, args);

            public void Error(object message) => _log.Error(message);

            public void Error(object message, Exception exception) => _log.Error(message, exception);
        }
    }
}
