/*
 * Contract for a named component that registers and unregisters WMI watchers and can be started
 * and stopped.
 */
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
using System.Management;

namespace IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib
{
    public interface IPeripheralsChangeEvent
    {
        string Name { get; }

        void RegisterWmiWatcher();

        void UnRegisterWmiWatcher();

        void Start();

        void Stop();         
    }
}
