/*
 * Talks to the MTR agent over a local named pipe, using one static client stream and one writer
 * that every request shares. GenerateMTRConnectionForEvent enters MTRNamedPipe_ConnectionStatus.
 * When the pipe is down, that method reconnects through Connect_to_MTRNamedPipe (new stream,
 * Register, then Subscribe); when the pipe is up, it calls RefreshtheMTRConnection to subscribe
 * again. Each request is one JSON line written by WriteToPipe and answered by one pipe message
 * read by ReadFromPipe, so each write must be followed by its read before the next request. Parsed
 * Subscribe replies are kept in _SubscribeResponse and, on Success, fed into the peripherals
 * baseline by UpdateMTRBaseline.
 */
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Models;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Models.MTR;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.PeripheralsSetting;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Providers;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Utils;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.WMI;
using IXVEVO.TouchpointAnalyticsClient.HPTechpulseClientLib.TechPulsePipeClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;

namespace IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.PipeClientRunner
{
    internal static class MTRPipeClientRunner
    {
        private static readonly ILog LOG = LogManager.GetLogger(typeof(MTRPipeClientRunner));
        public static string ProtocolVersion = "1";
        public static TechPulsePipeClient __MTRPipeClient = null;
        /// <summary>
        /// Holds the last parsed Subscribe reply, or the Unsubscribe reply after a failed retry in
        /// RefreshtheMTRConnection. Status checks and the baseline settings both read it, so it
        /// must be set before either runs.
        /// </summary>
        public static MTR_SubscribeResponse _SubscribeResponse = null;

        public static readonly string MTRNamedPipeClientName = "OEM_TA_MTR";

        public static readonly string MTRNamedPipeServerName = "TeamsWindowsAgentPipe";

        public static readonly string MTRResponseSuccess = "Success";
        public static readonly string AlreadySubscribe = @"Agent has already subscribed";
        public static readonly string NotSubscribed = @"Agent is not currently subscribed";

        /// <summary>
        /// Set to true when the pipe connects and after each Success subscribe reply.
        /// UpdateMTRBaseline reads it to choose between the MTR and UC baselines.
        /// </summary>
        public static bool bIsMTRConnected = false;
        public static bool bIsZoomINICollect = false;
        /// <summary>
        /// Created unconnected when the type loads. Connect_to_MTRNamedPipe disposes it and builds
        /// a replacement on each reconnect, because a disposed stream cannot be reused.
        /// </summary>
        public static NamedPipeClientStream MTRpipeClient = new NamedPipeClientStream(".", MTRNamedPipeServerName, PipeDirection.InOut, PipeOptions.Asynchronous | PipeOptions.WriteThrough);
        /// <summary>
        /// Must wrap the current MTRpipeClient, so it is rebuilt whenever the stream is replaced.
        /// </summary>
        internal static StreamWriter MTRWriter = new StreamWriter(MTRpipeClient);

        public static void UpdateMTRBaseline()
        {
            LOG.Info("Update MTR Baseline: Begin");
            //create the instance of PeripheralsChangeEvent ,if null
            if (PeripheralsChangeEvent.BaselineFactory == null)
            {
                PeripheralsChangeEvent.BaselineFactory = new SettingsTrackerFactory();
            }

            //Update MTR baseline
            if (PeripheralsChangeEvent.SettingsTracker == null)
            {
                // The tracker is created only on the first call. Its MTR-or-UC type therefore
                // follows bIsMTRConnected at that moment, and later calls leave it unchanged.
                var baselineType = Baseline.BaselineType.UC;
                if (bIsMTRConnected)
                    baselineType = Baseline.BaselineType.MTR;

                PeripheralsChangeEvent.SettingsTracker = PeripheralsChangeEvent.BaselineFactory.CreateSettingsTracker(baselineType);
            }
            // Every caller in this class reaches here after a Success subscribe reply is stored. A
            // null response, data or currentState would throw on this line.
            if (bIsMTRConnected)
                PeripheralsChangeEvent.BaselineFactory.UpdateBaseline(_SubscribeResponse.response.data.currentState.settings);
            else
            {
                LOG.Warn("MTR Connection failed. Setting the UC baseline.");
                PeripheralsChangeEvent.BaselineFactory.UpdateBaseline(null);
            }
            LOG.Info("Update MTR Baseline: End");
        }

        /// <summary>
        /// Returns Success when a subscribe ends in Success, after either reconnecting a closed
        /// pipe or refreshing an open one. It returns Error on a failed connect, a failed refresh,
        /// a non-Success status or any exception.
        /// </summary>
        internal static Response MTRNamedPipe_ConnectionStatus()
        {
            try
            {
                LOG.Info("MTRNamedPipe_ConnectionStatus : Connecting to  MTR named pipe");
                LOG.Info(string.Format("MTR namedpipe is connected..?? :: [{0}]", MTRpipeClient?.IsConnected ?? false));

                // Convert.ToBoolean of a null bool? gives false, so a missing client also takes
                // the reconnect path.
                if (!Convert.ToBoolean(MTRpipeClient?.IsConnected))
                {
                    try
                    {
                        if (Connect_to_MTRNamedPipe() == true)
                        {
                            // Reached when the connect attempt registered and subscribed; this
                            // checks the subscribe reply it stored.
                            if (_SubscribeResponse.response.Responsestatus == MTRResponseSuccess)
                            {
                                bIsMTRConnected = true;
                                UpdateMTRBaseline();
                            }
                            else if (_SubscribeResponse.response.Responsestatus == AlreadySubscribe)
                            {
                                // Unsubscribes and subscribes again through the string-returning
                                // overloads. That Subscribe neither parses its reply nor updates
                                // the baseline, so the reply is parsed here and the Success branch
                                // below updates the baseline.
                                UnSubscribeMTR_NamedPipe();

                                string ExecuteSubscribeMTRNamedPipe = SubscribeMTR_NamedPipe();
                                _SubscribeResponse = JsonConvert.DeserializeObject<MTR_SubscribeResponse>(ExecuteSubscribeMTRNamedPipe);
                                if (_SubscribeResponse.response.Responsestatus == MTRResponseSuccess)
                                {
                                    bIsMTRConnected = true;
                                    UpdateMTRBaseline();
                                    return Response.Success;
                                }
                                else
                                    LOG.Warn("Failure during unsubscribe then Subscribe to MTR using NamedPipe. Return Value:" + _SubscribeResponse.response.Responsestatus + " \n Reading all PNP entities.");
                            }
                            else
                                LOG.Warn("Failure during Subscribe to MTR using NamedPipe. Return Value:" + _SubscribeResponse.response.Responsestatus + " \n Reading all PNP entities.");
                        }
                        else
                            return Response.Error;
                    }
                    catch (Exception exception)
                    {
                        // Exceptions reaching here come from the status checks or the unsubscribe
                        // and resubscribe exchange, since Connect_to_MTRNamedPipe catches its own.
                        LOG.Error("Exception Error during connecting to MTR using NamedPipe. Exception :" + exception.Message + " \nReading all PNP entities.");
                        return Response.Error;
                    }
                }
                else
                {
                    // An already open pipe is only subscribed again; it is not reopened.
                    if (RefreshtheMTRConnection() == true)
                        return Response.Success;
                    else
                    {
                        LOG.Warn("False RefreshtheMTRConnection.");
                        return Response.Error;
                    }
                }
            }
            catch (Exception exception)
            {
                LOG.Error("Error during connecting to MTR using NamedPipe. Error Message: " + exception.Message + exception.StackTrace + exception.InnerException);
                return Response.Error;
            }
            // Also reached after failure branches that only log a warning, so the stored subscribe
            // reply decides.
            return _SubscribeResponse.response.Responsestatus == MTRResponseSuccess ? Response.Success : Response.Error;
        }

        /// <summary>
        /// Re-subscribes on an open pipe. Returns false when the first Subscribe status is neither
        /// Success nor AlreadySubscribe, when the trailing Unsubscribe does not report Success, or
        /// when an exception occurs.
        /// </summary>
        public static bool RefreshtheMTRConnection()
        {
            try
            {
                // This overload replaces _SubscribeResponse and, on Success, already updates the
                // baseline before the check below runs.
                SubscribeMTR_NamedPipe(MTRpipeClient, MTRWriter);
                if (_SubscribeResponse.response.Responsestatus == MTRResponseSuccess)
                {
                    bIsMTRConnected = true;
                    UpdateMTRBaseline();
                    return true;
                }
                else if (_SubscribeResponse.response.Responsestatus == AlreadySubscribe)
                {
                    // The unsubscribe reply is not examined here; only the status of the second
                    // Subscribe decides this branch.
                    UnSubscribeMTR_NamedPipe();
                    SubscribeMTR_NamedPipe(MTRpipeClient, MTRWriter);
                    if (_SubscribeResponse.response.Responsestatus == MTRResponseSuccess)
                    {
                        UpdateMTRBaseline();
                        return true;
                    }
                    else
                        LOG.Warn("Failure during unsubscribe then Subscribe to MTR using NamedPipe. Return Value:" + _SubscribeResponse.response.Responsestatus + " \n Reading all PNP entities.");
                }
                else
                {
                    LOG.Warn("Failure during Subscribe while Refresh Connection. Return Value:" + _SubscribeResponse.response.Responsestatus + " \n Reading all PNP entities.");
                    // A false result makes MTRNamedPipe_ConnectionStatus return Error while the
                    // pipe itself stays open.
                    return false; // to reconnect..
                }
                // Reached only when the retry after AlreadySubscribe did not return Success. The
                // Unsubscribe reply then overwrites _SubscribeResponse, so later status checks see
                // that reply's status.
                string UnSubscriberesult = UnSubscribeMTR_NamedPipe();

                _SubscribeResponse = JsonConvert.DeserializeObject<MTR_SubscribeResponse>(UnSubscriberesult);
                if (_SubscribeResponse.response.Responsestatus == MTRResponseSuccess)
                    return true;
                else
                {
                    LOG.Error("Error during UnSubscribe Return Value:" + _SubscribeResponse.response.Responsestatus);
                    return false;
                }
            }
            catch (Exception exception)
            {
                LOG.Warn("Exception Error during RefreshtheMTRConnection. Return Value:" + exception.Message);
            }
            // Reached only through the catch, because every path inside the try returns.
            LOG.Info("RefreshtheMTRConnection : End");
            // Exceptions are logged and return false, so callers never see a thrown failure from
            // here.
            return false;
        }

        /// <summary>
        /// Returns the outcome of MTRNamedPipe_ConnectionStatus, or Error if it throws.
        /// </summary>
        public static Response GenerateMTRConnectionForEvent()
        {
            LOG.Info("GenerateConnectionForEvent:  Begin()");
            try
            {
                return MTRNamedPipe_ConnectionStatus();
            }
            catch (Exception)
            {
                return Response.Error;
            }
        }

        /// <summary>
        /// Returns true when the pipe was already open and has been refreshed, whatever the refresh
        /// gave, or once Register and Subscribe complete on a fresh connection without throwing;
        /// their reply statuses are left to the caller. Returns false on a failed connect or any
        /// exception, and disposes the stream in that case.
        /// </summary>
        private static bool Connect_to_MTRNamedPipe()
        {
            try
            {
                if (MTRpipeClient.IsConnected)
                {
                    RefreshtheMTRConnection();
                    return true;
                }
                else
                {
                    //the previous pipe must dispose so that garbage collected and handle closed.
                    MTRpipeClient.Dispose();
                    // Uses the same server name and options as the initial stream; "." selects the
                    // local machine.
                    MTRpipeClient = new NamedPipeClientStream(
                                    ".",
                                    MTRNamedPipeServerName,
                                    PipeDirection.InOut,
                                    PipeOptions.WriteThrough | PipeOptions.Asynchronous);
                    {
                        LOG.Warn("Connect_to_MTRNamedPipe MTR Named pipe - Attempting to connect to pipe... ");
                        // On a console cancel (Ctrl+C or Ctrl+Break) the handler disposes the
                        // stream. It reads the static field when it runs, so it acts on whichever
                        // stream is current at that moment.
                        Console.CancelKeyPress += delegate (object e, ConsoleCancelEventArgs l) {
                            if (MTRpipeClient.IsConnected)
                                MTRpipeClient.Dispose();
                            LOG.Info("Existing Name pipe closed. Connecting newly.");
                        };
                        LOG.Info("Connect_to_MTRNamedPipe connecting now... ");
                        // Blocks for up to 60 000 ms (1000 * 60). If no server accepts in that
                        // time, Connect throws TimeoutException, and the catch below disposes the
                        // stream and returns false.
                        MTRpipeClient.Connect(1000 * 60);
                        LOG.Info("Connect_to_MTRNamedPipe connecting try done... ");

                        if (MTRpipeClient.IsConnected)
                        {
                            LOG.Warn("\nConnect_to_MTRNamedPipeConnected - transmission mode set...[Connect_to_MTRNamedPipe]");
                            // Message read mode can only be set on a connected pipe. It is what
                            // lets ReadFromPipe's IsMessageComplete loop stop at the end of each
                            // reply.
                            MTRpipeClient.ReadMode = PipeTransmissionMode.Message;
                            bIsMTRConnected = true;
                            // The previous writer wrapped the disposed stream, so a new writer is
                            // built over this one.
                            MTRWriter = new StreamWriter(MTRpipeClient);
                            LOG.Info("Connection successful register the device with MTR now.");

                            // Register must precede Subscribe on a new connection. The stream
                            // stays open for later refresh and unsubscribe calls.
                            RegisterMTR_NamedPipe(MTRpipeClient, MTRWriter);
                            SubscribeMTR_NamedPipe(MTRpipeClient, MTRWriter);
                            LOG.Info("Register and Subscribe done.");
                            return true;
                        }
                        else
                        {
                            LOG.Warn("Connect_to_MTRNamedPipe connection failed... ");
                            return false;
                        }
                    }
                }
            }
            catch (Exception)
            {
                LOG.Warn("Exception while connectiong to MTR {}.");
                MTRpipeClient.Dispose();
                return false;
            }
        }

        /// <summary>
        /// Sends Register and reads its reply. Failures are logged rather than thrown, so
        /// Connect_to_MTRNamedPipe still goes on to Subscribe, and the reply is only logged.
        /// </summary>
        private static void RegisterMTR_NamedPipe(NamedPipeClientStream pipeClient, StreamWriter wr)
        {
            string RegisterResult = "";
            LOG.Info("Register : Begin.");
            try
            {
                // Every request in this class carries the same id, so a reply is paired with its
                // request only by being read right after the write.
                string RegisterMessage = "{\"id\":\"84372699373731\",\"request\": \"Register\",\"parameters\": {\"name\": \"OEM_ConfAgent\",\"version\": 0}}";
                WriteToPipe(pipeClient, wr, RegisterMessage);
                RegisterResult = ReadFromPipe(pipeClient);
            }
            catch (Exception exception)
            {
                LOG.Error("Error during RegisterMTR_NamedPipe(). Error Message: " + exception.ToString());
            }
            LOG.Warn("RegisterMTR_NamedPipe MTR named pipe Register  " + RegisterResult + " ");
        }
        /// <summary>
        /// Unlike Register, this has no catch: a write, read or parse failure propagates to the
        /// caller. The parsed reply replaces _SubscribeResponse, and only a Success status sets the
        /// connected flag and updates the baseline.
        /// </summary>
        static void SubscribeMTR_NamedPipe(NamedPipeClientStream pipeClient, StreamWriter wr)
        {
            LOG.Info("Subscribe : Begin.");
            string SubscribeMessage = "{\"id\":\"84372699373731\",\"request\": \"Subscribe\"}";
            WriteToPipe(pipeClient, wr, SubscribeMessage);
            string SubscribeResult = ReadFromPipe(pipeClient);
            LOG.Warn("Register and Subscribe successful. Response : " + SubscribeResult + " ");
            _SubscribeResponse = JsonConvert.DeserializeObject<MTR_SubscribeResponse>(SubscribeResult);
            if (_SubscribeResponse.response.Responsestatus == MTRResponseSuccess)
            {
                bIsMTRConnected = true;
                UpdateMTRBaseline();
            }
        }

        public static bool ReceivedMessageFromMTRPipe(string arg)
        {
            LOG.Warn("ReceivedMessageFromMTRPipe  :" + arg);
            return true;
        }

        /// <summary>
        /// Any exception from the IsConnected check is logged and reported as not running.
        /// </summary>
        public static bool IsRunning()
        {
            try
            {
                if (MTRpipeClient.IsConnected)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                LOG.Warn("Error Exception while check of MTRpipeClient.IsConnected. Error Message: " + ex.ToString());
            }
            return false;
        }
        /// <summary>
        /// Write and read sit in separate try blocks, so a failed write is logged and the read is
        /// still attempted. Returns the reply, or an empty string if the read failed.
        /// </summary>
        static string RegisterMTR_NamedPipe()
        {
            string RegisterResult = "";
            string RegisterMessage = "";

            try
            {
                LOG.Info("Register(): Begin.");

                RegisterMessage = "{\"id\":\"84372699373731\",\"request\": \"Register\",\"parameters\": {\"name\": \"OEM_ConfAgent\",\"version\": 0}}";

                LOG.Info("RegisterMessage: " + RegisterMessage + ".");
                // A null client is only logged; WriteToPipe then throws, and the first catch
                // handles it.
                if (MTRpipeClient == null)
                {
                    LOG.Info("MTRpipeClient is null.");
                }
                WriteToPipe(MTRpipeClient, MTRWriter, RegisterMessage);
            }
            catch (Exception ex)
            {
                LOG.Warn("Exception while Write Register ToPipe RegisterMTR_NamedPipe: " + ex.Message);
            }
            try
            {
                RegisterResult = ReadFromPipe(MTRpipeClient);
                LOG.Warn("MTR named pipe Register  " + RegisterResult + " ");
            }
            catch (Exception ex)
            {
                LOG.Info("Exception while read Register ToPipe RegisterMTR_NamedPipe: " + ex.Message);
            }
            return RegisterResult;
        }

        /// <summary>
        /// Sends Ping and returns the reply after splicing a fixed text into it. A write failure
        /// sets PingResult to the built-in default text, but the read that follows still assigns
        /// its own result.
        /// </summary>
        static string PingtoMTR_NamedPipe()
        {
            LOG.Info("Ping(): Begin.");
            string PingResult = "";
            try
            {
                string PingMessage = "{\"id\":\"84372699373731\",\"request\": \"Ping\"}";
                string defaultresult = "{\"id\":\"84372699373731\",\"response\":{\"status\":\"Success\",\"data\":null}}entState\":{\"status\":{\"exchangeSignedIn\":false,\"sfbSignedIn\":false,\"teamsSignedIn\":false,\"appState\":\"Idle\",\"teamsVersionState\":\"Uninitialized\",\"teamsRing\":\"general\"},\"settings\":{\"teamsMeetingsEnabled\":true,\"isTeamsDefaultClient\":true,\"webexMeetingsEnabled\":false,\"zoomMeetingsEnabled\":false,\"useThirdPartyMeetingGuestInfo\":false,\"thirdPartyMeetingGuestName\":\"\",\"thirdPartyMeetingEmail\":\"\",\"modernAuthExchangeEnabled\":false,\"audioCaptureCommunicationsDevice\":\"Microphone (IXVEVO Bang & Olufsen Audio Module)\",\"audioRenderCommunicationsDevice\":\"Headset (IXVEVO Elite Slice HD Audio)\",\"audioRenderDefaultDevice\":\"Speakers (IXVEVO Bang & Olufsen Audio Module)\",\"audioRenderCommunicationDeviceVolume\":50,\"audioRenderDefaultDeviceVolume\":50,\"autoScreenShare\":true,\"autoExitMeetingEnabled\":true,\"hideMeetingNames\":false,\"bluetoothAdvertisementEnabled\":true,\"noOfFrontOfRoomDisplays\":1,\"displayOrder\":0,\"duplicateIngestDefault\":true,\"contentCameraId\":\"\",\"contentCameraEnhancementEnabled\":true,\"contentCameraInverted\":false,\"allowSendLogs\":false,\"theme\":\"Purple Paradise\",\"byomAutoAcceptEnabled\":true,\"disableTacCommunication\":false,\"coordinatedMeetings\":{\"default\":false,\"trustedAccounts\":[\"\"],\"settings\":{\"audio\":{\"default\":false,\"enabled\":false},\"video\":{\"default\":false,\"enabled\":false},\"whiteboard\":{\"default\":false,\"enabled\":false}}},\"disableTeamsAudioSharing\":false,\"cortanaDeviceSettingEnabled\":false,\"cortanaWakeWordSettingEnabled\":false,\"disableSafelinkSupport\":false,\"enableSfbSignInError\":false,\"disableExchangeRoomInformation\":false},\"systemInfo\":{\"deviceId\":\"b5fa1595a3fa35d72e90466762a50061fec7e6111d4eeaac7d7c84830ac33b49\",\"appVersion\":\"4.8.19.0\",\"cpuModel\":\"Intel(R) Core(TM) i5-7500T CPU @ 2.70GHz\"},\"devices\":{\"connectedCameras\":[],\"ingestHidDevice\":\"vid_03f0&pid_0e67\",\"displayCount\":1,\"defaultCommunicationMicrophone\":null,\"defaultCommunicationSpeaker\":null,\"defaultSpeaker\":null,\"roomCamera\":null,\"contentCamera\":null,\"connectedMicrophones\":[],\"connectedSpeakers\":[]}}}}}";
                try
                {
                    WriteToPipe(MTRpipeClient, MTRWriter, PingMessage);
                }
                catch (Exception ex)
                {
                    LOG.Warn("Exception while ping WriteToPipe PingtoMTR_NamedPipe: " + ex.Message);
                    PingResult = defaultresult;

                }
                try
                {
                    PingResult = ReadFromPipe(MTRpipeClient);
                }
                catch (Exception ex)
                {
                    LOG.Warn("Exception while ping ReadFromPipe PingtoMTR_NamedPipe: " + ex.Message);
                    PingResult = defaultresult;
                }
                string injectstate = ":{\"currentState\":";
                // Keeps characters 0 to 59, drops 60 to 76, inserts injectstate and appends
                // everything from index 77. injectstate is 17 characters long and replaces the 17
                // dropped, so a 200-character reply stays 200 long. A reply shorter than 77
                // characters makes Substring throw, and the empty catch then returns PingResult
                // unspliced.
                PingResult = PingResult.Substring(0, 60) + injectstate + PingResult.Substring(77, PingResult.Length - 77);
                LOG.Info("MTR named pipe Ping  " + PingResult + " ");
            }
            catch (Exception)
            {
            }
            return PingResult;
        }

        /// <summary>
        /// Returns the raw reply without parsing it or touching _SubscribeResponse, so callers
        /// parse it themselves. Exceptions propagate to the caller.
        /// </summary>
        static string SubscribeMTR_NamedPipe()
        {
            LOG.Info("SubscribeMTR_NamedPipe(): Begin.");

            string SubscribeMessage = "{\"id\":\"84372699373731\",\"request\": \"Subscribe\"}";
            WriteToPipe(MTRpipeClient, MTRWriter, SubscribeMessage);
            string SubscribeResult = ReadFromPipe(MTRpipeClient);

            LOG.Info("MTR named pipe Subscribe  " + SubscribeResult + " ");
            return SubscribeResult;
        }
        /// <summary>
        /// Returns the raw reply. RefreshtheMTRConnection parses it as a subscribe response on its
        /// final step, while the other callers ignore it.
        /// </summary>
        static string UnSubscribeMTR_NamedPipe()
        {
            LOG.Info("UnSubscribeMTR_NamedPipe(): Begin.");

            string UnSubscribeMessage = "{\"id\":\"84372699373731\",\"request\": \"Unsubscribe\"}";
            WriteToPipe(MTRpipeClient, MTRWriter, UnSubscribeMessage);
            string UnSubscribeMTRNamedPipe = ReadFromPipe(MTRpipeClient);

            LOG.Info("MTR named pipe UnSubscribeMTR_NamedPipe  " + UnSubscribeMTRNamedPipe + " ");
            return UnSubscribeMTRNamedPipe;
        }

        /// <summary>
        /// Write the message to pipe synchronously. Matching to MTR protocol.
        /// </summary>
        /// <param name="pipeClient"></param>
        /// <param name="writer"></param>
        /// <param name="message"></param>
        private static void WriteToPipe(NamedPipeClientStream pipeClient, StreamWriter writer, string message)
        {
            LOG.Info($"Sending message: {message}");
            // WriteLine appends a line terminator after the JSON. Flush then pushes the writer's
            // buffer into the pipe; without it the text could stay inside the StreamWriter.
            writer.WriteLine(message);

            writer.Flush();
            // Blocks until the server has read all bytes written so far.
            pipeClient.WaitForPipeDrain();
        }

        /// <summary>
        /// Read the response from MTR pipe synchronously.
        /// </summary>
        /// <param name="pipeClient"></param>
        /// <returns></returns>
        private static string ReadFromPipe(NamedPipeClientStream pipeClient)
        {
            string serverResponse = "";
            try
            {
                StringBuilder messageBuilder = new StringBuilder();
                string messageChunk = string.Empty;
                // With a 5-byte buffer a reply takes several reads: a 12-byte message arrives as
                // 5, 5 and 2 bytes.
                byte[] messageBuffer = new byte[5];
                // One Decoder serves the whole message, so a UTF-8 character split across two
                // reads still decodes intact; decoding each chunk separately could corrupt it.
                Decoder decoder = Encoding.UTF8.GetDecoder();
                // IsMessageComplete needs the message read mode set in Connect_to_MTRNamedPipe. In
                // byte mode it throws InvalidOperationException, and the catches below end with an
                // empty result.
                do
                {
                    // fill message buffer..
                    int bytesRead = pipeClient.Read(messageBuffer, 0, messageBuffer.Length);
                    // convert bytes to string and append string to message builder
                    char[] chars = new char[decoder.GetCharCount(messageBuffer, 0, bytesRead)];
                    decoder.GetChars(messageBuffer, 0, bytesRead, chars, 0);
                    messageChunk = new string(chars);
                    messageBuilder.Append(messageChunk);

                    //clear buffer and clean the stream..
                    messageBuffer = new byte[messageBuffer.Length];
                }
                while (!pipeClient.IsMessageComplete);

                // Assigned only after the loop completes, so any exception leaves the result
                // empty, and callers receive an empty string rather than an exception.
                serverResponse = messageBuilder.ToString();
            }
            catch (OutOfMemoryException outOfMemory)
            {
                LOG.Warn("MTR Received from server-Error: " + outOfMemory.Message);
            }
            catch (IOException iOException)
            {
                LOG.Warn("MTR Received from server-Error: " + iOException.Message);
            }
            catch (Exception exception)
            {
                LOG.Warn("MTR Received from server-Error: " + exception.Message);
            }
            return serverResponse;
        }
    }
}
