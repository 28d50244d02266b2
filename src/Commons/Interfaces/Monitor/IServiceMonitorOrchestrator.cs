namespace IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces.Monitor
{
    /// <summary>
    /// What the host service calls on a monitoring plug-in.
    /// </summary>
    public interface IServiceMonitorOrchestrator
    {
        string Name { get; }

        bool Load();

        bool Start();

        bool Stop();
    }
}
