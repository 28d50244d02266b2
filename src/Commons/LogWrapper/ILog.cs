using System;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper
{
    /// <summary>
    /// The logger every class of the library writes to; the host configures where it goes.
    /// </summary>
    public interface ILog
    {
        void Debug(object message);

        void Info(object message);

        void Warn(object message);

        void Warn(object message, Exception exception);

        void WarnFormat(string format, params object[] args);

        void Error(object message);

        void Error(object message, Exception exception);
    }
}
