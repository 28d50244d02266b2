// Stand-in for the local telemetry agent, a separate service that these machines don't have. It
// serves the agent's named pipe (UTF-8, one JSON message a line), accepts a sign-in that carries
// the provider protocol version and refuses any other, acknowledges each further message, and
// prints each message it receives on one line of standard output.
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Models.TMLocalMessages;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Utils;
using IXVEVO.TouchpointAnalyticsClient.HPTechpulseClientLib.TechPulsePipeClient;
using Newtonsoft.Json;

namespace TMAgent
{
    public static class Program
    {
        public static void Main()
        {
            Console.WriteLine($"agent: serving pipe {TMAgentLocalMessage.ServerPipeName}");
            Listen(TMAgentLocalMessage.ServerPipeName, line => Console.WriteLine("agent received: " + line), CancellationToken.None).Wait();
        }

        /// <summary>
        /// Serves each client that connects, until cancelled; cancelling also closes the pipes
        /// it serves.
        /// </summary>
        public static async Task Listen(string pipeName, Action<string> received, CancellationToken token)
        {
            while (true)
            {
                var server = new NamedPipeServerStream(pipeName, PipeDirection.InOut,
                    NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                try
                {
                    await server.WaitForConnectionAsync(token);
                }
                catch (OperationCanceledException)
                {
                    server.Dispose();
                    return;
                }
                token.Register(server.Dispose);
                _ = Task.Run(() => Serve(server, received));
            }
        }

        private static void Serve(NamedPipeServerStream server, Action<string> received)
        {
            try
            {
                using (server)
                using (var reader = new StreamReader(server, Encoding.UTF8))
                using (var writer = new StreamWriter(server, new UTF8Encoding(false)) { AutoFlush = true })
                {
                    string client = null;
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        received(line);
                        TMAgentLocalMessage.IsLocalMessage(line, out var message);
                        if (client == null)
                        {
                            var signedIn = message?.Class == TechPulsePipeClient.SignInClass
                                           && message.Object == TMAgentLocalMessage.ProtocolVersion;
                            writer.WriteLine(Reply(message?.From, TechPulsePipeClient.SignInClass,
                                signedIn ? AnalyticsResult.Success : AnalyticsResult.ApplicationIsNotAuthorizedToConnect));
                            Console.WriteLine(signedIn ? "agent: sign-in accepted" : "agent: sign-in refused");
                            if (!signedIn)
                            {
                                return;
                            }
                            client = message.From ?? string.Empty;
                            continue;
                        }
                        writer.WriteLine(Reply(client, "Ack", AnalyticsResult.Success));
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
            }
            Console.WriteLine("agent: client disconnected");
        }

        private static string Reply(string client, string replyClass, AnalyticsResult result)
        {
            return JsonConvert.SerializeObject(new TMAgentLocalMessage
            {
                From = TMAgentLocalMessage.AgentName,
                To = client,
                Class = replyClass,
                Object = result.ToString()
            });
        }
    }
}
