// Does the host service's part for the plug-in, and no more: logs to the console, loads and
// starts the orchestrator, hands it the collection policy again at each line of input (Enter), and
// stops it at the end of the input (Ctrl-D).
using System;
using System.Reflection;
using IXVEVO.TouchpointAnalyticsClient.Commons.Helper.Resolver;
using IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces.Monitor;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;

namespace CaaSHost
{
    public static class Program
    {
        public static void Main()
        {
            var layout = new PatternLayout("%date{HH:mm:ss} %-5level %logger{1} - %message%newline");
            layout.ActivateOptions();
            BasicConfigurator.Configure(LogManager.GetRepository(Assembly.GetEntryAssembly()), new ConsoleAppender { Layout = layout });

            var orchestrator = new CaaSOrchestrator();
            IServiceMonitorOrchestrator service = orchestrator;
            service.Load();
            service.Start();
            do
            {
                orchestrator.Notified(new ProviderConfigResolverPublisher());
            }
            while (Console.ReadLine() != null);
            service.Stop();
        }
    }
}
