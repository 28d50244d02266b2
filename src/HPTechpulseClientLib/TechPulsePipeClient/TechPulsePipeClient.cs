/*
 * Talks to a local agent over a named pipe. Connect opens the pipe and starts a background reader;
 * SignInToLHAgent then sends a sign-in whose reply the reader routes back to it; after that,
 * SendMessage writes further lines. While a sign-in waits, the reader hands the next incoming line
 * to it; at other times each line goes to the onMessage callback. A failed write or the end of the
 * stream marks the pipe broken, after which IsConnected is false and sends return false.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading.Tasks;
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Models.TMLocalMessages;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Utils;
using Newtonsoft.Json;

namespace IXVEVO.TouchpointAnalyticsClient.HPTechpulseClientLib.TechPulsePipeClient
{
    /// <summary>
    /// Client of the local telemetry agent over its named pipe: UTF-8, one JSON message a line.
    /// Each message the agent sends after the sign-in goes to the onMessage callback.
    /// </summary>
    public class TechPulsePipeClient
    {
        private static readonly ILog LOG = LogManager.GetLogger(typeof(TechPulsePipeClient));

        public static readonly string SignInClass = "SignIn";
        private const int ConnectTimeoutMs = 3000;
        private const int SignInTimeoutMs = 5000;

        private readonly string _clientName;
        private readonly string _serverPipeName;
        private readonly string _protocolVersion;
        private readonly Func<string, bool> _onMessage;
        /// <summary>
        /// Serializes writes so that lines from concurrent senders do not interleave.
        /// </summary>
        private readonly object _writeMutex = new object();
        private StreamWriter _writer;
        /// <summary>
        /// Set only while a sign-in waits; the reader thread checks it to claim the next line as
        /// the reply.
        /// </summary>
        private TaskCompletionSource<string> _signInReply;

        public TechPulsePipeClient(string clientName, string serverPipeName, string protocolVersion, Func<string, bool> onMessage)
        {
            _clientName = clientName;
            _serverPipeName = serverPipeName;
            _protocolVersion = protocolVersion;
            _onMessage = onMessage;
        }

        public TechPulsePipe Pipe { get; private set; }

        /// <summary>
        /// Connects to the agent's pipe, waiting a few seconds at most; false when no agent
        /// answers.
        /// </summary>
        public bool Connect()
        {
            try
            {
                var stream = new NamedPipeClientStream(".", _serverPipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
                stream.Connect(ConnectTimeoutMs);
                // UTF-8 without a byte-order mark, flushed after each write so every line reaches
                // the agent at once.
                _writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true };
                Pipe = new TechPulsePipe(_serverPipeName, stream);
                // The reader gets this pipe rather than the property, so a later Connect that
                // replaces Pipe leaves the old reader marking only its own pipe broken.
                var pipe = Pipe;
                Task.Run(() => ReadMessages(pipe));
                return true;
            }
            catch (Exception ex)
            {
                LOG.Warn($"Agent pipe [{_serverPipeName}] is not answering: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Signs in with the client's name and protocol version; true only when the agent's reply
        /// accepts it.
        /// </summary>
        public bool SignInToLHAgent()
        {
            try
            {
                var reply = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
                // Set before sending, so a reply that arrives right after the write is not passed
                // to onMessage.
                _signInReply = reply;
                var signIn = new TMAgentLocalMessage
                {
                    From = _clientName,
                    To = TMAgentLocalMessage.AgentName,
                    Class = SignInClass,
                    Object = _protocolVersion
                };
                // Fails when the write fails or no line arrives within SignInTimeoutMs; an agent
                // that never answers gives false after five seconds.
                if (!SendMessage(JsonConvert.SerializeObject(signIn)) || !reply.Task.Wait(SignInTimeoutMs))
                {
                    return false;
                }

                // Accepted only when the reply parses as a local message of class SignIn whose
                // Object equals the text of AnalyticsResult.Success.
                return TMAgentLocalMessage.IsLocalMessage(reply.Task.Result, out var message)
                       && message.Class == SignInClass
                       && message.Object == AnalyticsResult.Success.ToString();
            }
            catch (Exception ex)
            {
                LOG.Warn("Sign-in to the agent failed: " + ex.Message);
                return false;
            }
            finally
            {
                // Cleared on every exit, so later lines go to onMessage again; a reply arriving
                // after the timeout goes there as well.
                _signInReply = null;
            }
        }

        /// <summary>
        /// Sends one message; false, never an exception, when not connected or the write fails.
        /// </summary>
        public bool SendMessage(string text)
        {
            var pipe = Pipe;
            // A pipe already marked broken or disconnected returns false without attempting a
            // write.
            if (pipe == null || !pipe.IsConnected)
            {
                return false;
            }

            try
            {
                lock (_writeMutex)
                {
                    _writer.WriteLine(text);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Marks the pipe broken so that later sends stop at the check above.
                pipe.Broken = true;
                LOG.Warn("Write to the agent pipe failed: " + ex.Message);
                return false;
            }
        }

        private void ReadMessages(TechPulsePipe pipe)
        {
            try
            {
                using (var reader = new StreamReader(pipe.Stream, Encoding.UTF8))
                {
                    string line;
                    // ReadLine returns null at the end of the stream, when the agent closes its
                    // end.
                    while ((line = reader.ReadLine()) != null)
                    {
                        var signInReply = _signInReply;
                        if (signInReply != null)
                        {
                            signInReply.TrySetResult(line);
                        }
                        else
                        {
                            // The callback's bool result is ignored.
                            _onMessage?.Invoke(line);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LOG.Warn("Read from the agent pipe failed: " + ex.Message);
            }
            // Reached both after a normal end of the stream and after a read error.
            pipe.Broken = true;
            LOG.Info($"Agent pipe [{pipe.PipeName}] closed.");
        }
    }
}
