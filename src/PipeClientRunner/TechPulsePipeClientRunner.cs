/*
 * Keeps one static TechPulsePipeClient connected to the agent's server pipe and sends JSON
 * messages and events through it. ConnectToTechPulseClient reuses the client while its pipe is
 * connected; otherwise it closes the old stream and builds and connects a new client.
 * GenerateConnectionForEvent and SendLocalMessageToAgent call it first. The SendEvent overloads
 * wrap a payload in an Event and send it over the existing client without connecting, so a client
 * must already exist or the call throws on a null _techPulsePipeClient.
 */
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Models;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Models.TMLocalMessages;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Providers;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Utils;
using IXVEVO.TouchpointAnalyticsClient.HPTechpulseClientLib.TechPulsePipeClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.Linq;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Models.Events;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.PeripheralsSetting;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.EventProcessing;

namespace IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.PipeClientRunner
{
    internal static class TechPulsePipeClientRunner
    {
        private static readonly ILog LOG = LogManager.GetLogger(typeof(TechPulsePipeClientRunner));
        public static string ProtocolVersion = "ProviderProtocol.v3.2014-09-15";

        private static string _serverPipeName = TMAgentLocalMessage.ServerPipeName;
        /// <summary>
        /// Null until the first ConnectToTechPulseClient call, and replaced on every reconnect.
        /// </summary>
        public static TechPulsePipeClient _techPulsePipeClient = null;


        //Event types from CaaS.
        public static readonly string EVENT_TYPE_CaaS = "CaaSEvent"; //identifies CaaS payload event.
        public static readonly string EVENT_TYPE_CaaSBASELINE = "CaaSBaseline"; //identifies baseline payload event.

        /// <summary>
        /// Returns Success when the client's pipe is already connected or a new client connects.
        /// Returns Error when Connect returns false or anything throws.
        /// </summary>
        internal static Response ConnectToTechPulseClient()
        {
            try
            {
                // Create a new Pipe client if not _techPulsePipeClient.isConnected
                LOG.Debug("Connecting to Techpulse pipe client ");
                LOG.Debug(string.Format("Techpulse namepipe is connected..?? :: [{0}]", _techPulsePipeClient?.Pipe?.IsConnected ?? false));
                // A missing client or pipe counts as disconnected. A new client replaces the old
                // one after closing its pipe.
                if (!Convert.ToBoolean(_techPulsePipeClient?.Pipe?.IsConnected))
                {
                    _techPulsePipeClient?.Pipe?.Stream.Dispose();
                    // The client is built with the name, pipe name and protocol string from
                    // TMAgentLocalMessage, not this class's own ProtocolVersion field.
                    _techPulsePipeClient = new TechPulsePipeClient(
                        TMAgentLocalMessage.CaaSClientName,
                        _serverPipeName,
                        TMAgentLocalMessage.ProtocolVersion,
                        //callback function for receiving messages
                        ReceivedMessageFromAgent);

                    var result = _techPulsePipeClient.Connect();
                    LOG.Debug(string.Format("Client Connection status :: [{0}]", result));
                    // A false result falls through to the Error return below. The unconnected
                    // client stays in the field, and the next call disposes its stream and
                    // replaces it.
                    if (result == true)
                    {
                        LOG.Info("Connection successful with Techpulse pipe client");
                        return Response.Success;
                    }
                }
                else
                {
                    LOG.Info($"Techpulse client already connected " +
                        $"via Namepipe stream [{_techPulsePipeClient.Pipe.PipeName}]");

                    return Response.Success;
                }

            }
            catch (Exception ex)
            {
                LOG.Error("Error during connecting to TM using NamedPipe. Error Message: " + ex.Message + ex.StackTrace + ex.InnerException);
            }
            return Response.Error;
        }

        /// <summary>
        /// Returns Success only when both the connection and the agent sign-in succeed; an Error
        /// from either step stops the sequence.
        /// </summary>
        internal static Response GenerateConnectionForEvent()
        {
            try
            {
                //ensure connection.
                if (ConnectToTechPulseClient() != Response.Success)
                    return Response.Error;

                LOG.Info("Signing in to TMAgent.");
                // SignInToTMAgent calls ConnectToTechPulseClient again, which is a no-op once the
                // pipe is connected.
                if (SignInToTMAgent() != Response.Success)
                    return Response.Error;
                return Response.Success;
            }
            catch (Exception ex)
            {
                LOG.Error("Error during sending eventtest Message. Error Message: " + ex.Message + ex.StackTrace + ex.InnerException);
            }
            return Response.Error;
        }

        /// <summary>
        /// Logs a message received from the agent.
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public static bool ReceivedMessageFromAgent(string arg)
        {
            LOG.Info("ReceivedMessageFromAgent :" + arg);

            return true;
        }

        /// <summary>
        /// Connects if needed, then signs in, mapping the client's boolean result to Success or
        /// Error. Any exception becomes Error.
        /// </summary>
        private static Response SignInToTMAgent()
        {
            try
            {
                if (ConnectToTechPulseClient() != Response.Success)
                    return Response.Error;

                var result = _techPulsePipeClient.SignInToLHAgent();
                LOG.Debug($"SignInToLHAgent status :: [{result}]");
                return result == true ? Response.Success : Response.Error;
            }
            catch (Exception ex)
            {
                LOG.Error("Exception while SignInTo TM Agent: " + ex.Message);
            }
            return Response.Error;
        }

        /// <summary>
        /// Connects if needed, then sends the envelope serialized to JSON. Returns false if the
        /// connection fails, and otherwise the client's send result.
        /// </summary>
        public static bool SendLocalMessageToAgent(TMAgentLocalMessage TMAgentLocalMessage)
        {
            if (ConnectToTechPulseClient() != Response.Success)
                return false;

            return _techPulsePipeClient.SendMessage(JsonConvert.SerializeObject(TMAgentLocalMessage));
        }


        /// <summary>
        /// Sends a fixed plain-text line rather than JSON over the current client, without
        /// connecting first.
        /// </summary>
        static Response SendMessage()
        {
            LOG.Info("SendMessage(): Begin.");

            string text = "This is test message from HPTechPulseSampleClientApp.";

            bool sendres = _techPulsePipeClient.SendMessage(text);

            LOG.Info("SendMessage(): End.");
            return (sendres == true) ? Response.Success : Response.Error;
        }

        /// <summary>
        /// A null client or pipe counts as not running, because Convert.ToBoolean of a null bool?
        /// is false.
        /// </summary>
        public static bool IsRunning()
        {
            return Convert.ToBoolean(_techPulsePipeClient?.Pipe?.IsConnected);
        }

        /// <summary>
        /// Wraps device data in a CaaSEvent with the default info severity. When the send returns
        /// false, the event is passed to EventProcessor.SaveRTEntry, and the send result is
        /// returned either way.
        /// </summary>
        public static bool SendEvent(PnPDeviceDataClass CaaS_event)
        {
            LOG.Info("SendEvent(): Begin.");
            Event caasEvent = new Event();
            caasEvent.EventType = EVENT_TYPE_CaaS;
            // The payload is serialized on its own, so it travels as a JSON string inside the
            // event's payload field.
            caasEvent.payloadData = JsonConvert.SerializeObject(CaaS_event);
            caasEvent.service_key = "com.hp/caasIncident/v1";
            string eventJson = caasEvent.ToJson();
            LOG.Info(eventJson);
            var result = _techPulsePipeClient.SendMessage(eventJson);
            if (result == false)
            {
                EventProcessor.SaveRTEntry(caasEvent);
            }
            LOG.Warn("Event payload sent to TM " + eventJson + " ");
            return result;
        }

        /// <summary>
        /// Wraps the tracker in a baseline event. Unlike the device overload, a failed send is only
        /// returned and is not passed to SaveRTEntry.
        /// </summary>
        public static bool SendEvent(SettingTracker settingsTracker)
        {
            LOG.Info("SendEvent(): Begin.");
            Event caasEvent = new Event();
            caasEvent.EventType = EVENT_TYPE_CaaS;
            // This second assignment replaces the first, so the event goes out typed CaaSBaseline.
            caasEvent.EventType = EVENT_TYPE_CaaSBASELINE;
            caasEvent.payloadData = JsonConvert.SerializeObject(settingsTracker);
            caasEvent.service_key = "com.hp/caasIncident/v1";
            string eventJson = caasEvent.ToJson();
            LOG.Info(eventJson);
            var result = _techPulsePipeClient.SendMessage(eventJson);
            LOG.Warn("Baseline payload sent to TM " + eventJson + " ");
            return result;
        }

    }
}
