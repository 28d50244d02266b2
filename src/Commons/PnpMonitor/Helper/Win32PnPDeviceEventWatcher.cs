/*
 * Wraps a WMI event watcher on one query: RegisterEvent attaches handlers, StartEvent begins
 * delivery, and StopEvent ends it.
 */
using System.Management;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.PnpMonitor.Helper
{
    /// <summary>
    /// A WMI event watcher on one event query.
    /// </summary>
    public class Win32PnPDeviceEventWatcher
    {
        private readonly ManagementEventWatcher _watcher;

        public Win32PnPDeviceEventWatcher(string query)
        {
            _watcher = new ManagementEventWatcher(query);
        }

        public bool RegisterEvent(EventArrivedEventHandler handler)
        {
            _watcher.EventArrived += handler;
            // Attaching a handler cannot fail, so true is the only result; a handler attached
            // twice runs twice.
            return true;
        }

        public void StartEvent()
        {
            _watcher.Start();
        }

        public void StopEvent()
        {
            _watcher.Stop();
        }
    }
}
