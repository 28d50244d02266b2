using System.IO.Pipes;

namespace IXVEVO.TouchpointAnalyticsClient.HPTechpulseClientLib.TechPulsePipeClient
{
    /// <summary>
    /// The client's end of the agent's named pipe.
    /// </summary>
    public class TechPulsePipe
    {
        internal TechPulsePipe(string pipeName, NamedPipeClientStream stream)
        {
            PipeName = pipeName;
            Stream = stream;
        }

        public string PipeName { get; }

        internal NamedPipeClientStream Stream { get; }

        /// <summary>
        /// Set as soon as the agent closes the pipe or a write fails.
        /// </summary>
        internal bool Broken { get; set; }

        public bool IsConnected => !Broken && Stream.IsConnected;
    }
}
