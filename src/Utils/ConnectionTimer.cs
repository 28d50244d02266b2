/*
 * Drives the client's periodic work with four System.Timers timers. StartTimer arms a one-minute
 * retry loop: OnTimer reconnects the TechPulse pipe, resends saved events through EventProcessor,
 * and stops itself once the pipe is up. StartBaselineTimer arms a config-read timer that sends the
 * baseline, plus an MTR checker that hands off to a faster delta checker once the MTR pipe
 * connects. Each checker stops after five failed checks, and the delta checker then restarts the
 * MTR checker. Callbacks run on thread-pool threads, and both failure counters are static, so all
 * instances share them.
 */
using IXVEVO.TouchpointAnalyticsClient.Commons.Configuration;
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.EventProcessing;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.PipeClientRunner;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.WMI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Timers;

namespace IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Utils
{
    public class ConnectionTimer
    {
        //Start and Stop a timer for Real-time event 

        private static readonly ILog LOG = LogManager.GetLogger(typeof(ConnectionTimer));

        private Timer _timer;
        private Timer _Configtimer;
        private Timer _MTRCheckerTimer;
        private Timer _MTRDeltaCheckerTimer;

        /// <summary>
        /// StartBaselineTimer sets this flag and StopBaselineTimer clears it; bTMConnTimerON is not
        /// changed anywhere in this class.
        /// </summary>
        public bool bBaselineTimerON = false;
        public bool bTMConnTimerON = false;


        private Stopwatch watch = new Stopwatch();
        /// <summary>
        /// All four timers start stopped and with no handlers; each gets its interval and handler
        /// when it is first started.
        /// </summary>
        public ConnectionTimer()
        {
            _timer = new Timer();
            _Configtimer = new Timer();
            _MTRCheckerTimer = new Timer();
            _MTRDeltaCheckerTimer = new Timer();
        }

        /// <summary>
        /// Calling it again on one instance restarts the same timer, with OnTimer attached once.
        /// </summary>
        public void StartTimer()
        {
            try
            {

                LOG.Info("Starting timer");

                SetTimerForJobTriggerInterval();

            }
            catch (Exception err)
            {
                LOG.Error("Error during  StartTimer(). Error message:" + err.Message);
            }
        }
        /// <summary>
        /// Stops only the retry timer; the baseline and MTR timers keep running.
        /// </summary>
        public void StopTimer()
        {
            try
            {
                LOG.Info("Stopping Timer");
                _timer.Stop();


            }
            catch (Exception err)
            {
                LOG.Error("Error while StopTimer(). Error message:" + err.Message);
            }
        }
        public void StartBaselineTimer()
        {
            try
            {

                LOG.Info("Starting StartBaselineTimer");

                SetTimerForConfigRead();
                // The flag is set even when setup has logged an error, because
                // SetTimerForConfigRead catches its own exceptions.
                bBaselineTimerON = true;

            }
            catch (Exception err)
            {
                LOG.Error("Error during  StartBaselineTimer(). Error message:" + err.Message);
            }
        }
        /// <summary>
        /// Stopping a timer keeps its Elapsed handlers, so starting it again fires the same
        /// handlers.
        /// </summary>
        public void StopBaselineTimer()
        {
            try
            {
                LOG.Info("Stopping BaselineTimer");
                bBaselineTimerON = false;
                _Configtimer.Stop();

                if (_MTRCheckerTimer.Enabled)
                {
                    _MTRCheckerTimer.Stop();
                }
                if (_MTRDeltaCheckerTimer.Enabled)
                {
                    _MTRDeltaCheckerTimer.Stop();
                }

            }
            catch (Exception err)
            {
                LOG.Error("Error while StopBaselineTimer(). Error message:" + err.Message);
            }
        }
        /// <summary>
        /// The interval is 60000 ms, one minute. Setting Interval on a timer that is already
        /// running restarts its countdown, so each call pushes the next tick a full minute out.
        /// </summary>
        private void SetTimerForJobTriggerInterval()
        {
            try
            {
                LOG.Info("SetTimerForJobTriggerInterval(): Begin.");

                // Remove before add, so repeated setup on the same instance keeps one handler.
                _timer.Elapsed -= new ElapsedEventHandler(OnTimer);
                _timer.Elapsed += new ElapsedEventHandler(OnTimer);
                _timer.Interval = 60000;
                _timer.Start();
                LOG.Info("SetTimerForJobTriggerInterval(): End.");
            }
            catch (Exception Jobtriggererr)
            {
                LOG.Error("Error during SetTimerForJobTriggerInterval(). Error Message: " + Jobtriggererr.ToString());
            }
        }

        /// <summary>
        /// Both intervals are read from config in minutes and multiplied by 60000 for milliseconds.
        /// Missing settings give 1440 minutes (86,400,000 ms, 24 hours) for the config timer and 30
        /// minutes (1,800,000 ms) for the MTR checker.
        /// </summary>
        private void SetTimerForConfigRead()
        {
            try
            {

                LOG.Info("SetTimerForConfigRead(): Begin.");
                long iTimerTimeIntervalinMins = 1440; // 24 hrs

                iTimerTimeIntervalinMins = TaConfigurationFile.Instance.ReadInt("CaaS.Timers.SendbaselineNoDelta") ?? 1440;

                _Configtimer.Interval = 60000 * iTimerTimeIntervalinMins;  // Read from Config  
                _Configtimer.Elapsed += new ElapsedEventHandler(On_Configtimer);
                LOG.Info("Set up a On_Configtimer that triggers in every " + iTimerTimeIntervalinMins + " minutes.");
                _Configtimer.Start();


                iTimerTimeIntervalinMins = TaConfigurationFile.Instance.ReadInt("CaaS.Timers.MTRChecker") ?? 30;

                _MTRCheckerTimer.Interval = 60000 * iTimerTimeIntervalinMins;  // Read from Config  
                _MTRCheckerTimer.Elapsed += new ElapsedEventHandler(On_MTRCheckerTimer);
                // Resets the shared failure count, so the new MTR checker gets five fresh
                // attempts.
                MTR_Check_Failed_Count = 0;
                _MTRCheckerTimer.Start();
                LOG.Info("Set up a On_MTRCheckerTimer that triggers in every " + iTimerTimeIntervalinMins + " minutes.");

                LOG.Info("SetTimerForConfigRead(): End.");

            }
            catch (Exception Jobtriggererr)
            {
                LOG.Error("Error during SetTimerForConfigRead(). Error Message: " + Jobtriggererr.ToString());
            }
        }




        /// <summary>
        /// Refreshes the MTR state first. When MTR is not connected, the baseline is rebuilt from
        /// the current device list. Device types are then logged and, if enabled, the baseline is
        /// sent.
        /// </summary>
        public void On_Configtimer(Object sender, ElapsedEventArgs args)
        {
            try
            {
                LOG.Info("On_Configtimer(): Begin.");
                CheckMTRConnection();
                if (!MTRPipeClientRunner.bIsMTRConnected) //send the complete device list to TM
                {
                    PeripheralsChangeEvent.BaselineFactory.UpdateBaseline(null); // We need current list here at the time of MTR failure
                }

                PeripheralsChangeEvent.LogCaaSDeviceType();
                //sending baseline if it is enabled
                if (Properties.SliceLoader.IsBaselineEnabled())
                {
                    PeripheralsChangeEvent.SendBaseline();
                }


            }
            catch (Exception CheckConnectionErr)
            {
                LOG.Error("Error during On_Configtimer() Tolerance time. Error Message: " + CheckConnectionErr.ToString());

            }
            LOG.Info("On_Configtimer(): End.");
        }




        /// <summary>
        /// While the pipe cannot be reconnected, it returns early and the timer keeps ticking every
        /// minute. Once the pipe is running, it resends saved events, saves the failures again and
        /// stops the timer; a later send failure must call StartTimer again.
        /// </summary>
        public void OnTimer(Object sender, ElapsedEventArgs args)
        {
            try
            {
                LOG.Info("OnTimer(): Begin.");
                //If not running check connection
                if (!TechPulsePipeClientRunner.IsRunning())
                {
                    //If connection failed
                    if (TechPulsePipeClientRunner.GenerateConnectionForEvent() != Response.Success)
                    {
                        LOG.Warn("TM is not connected.");
                        return;
                    }
                }

                //process pending
                if (TechPulsePipeClientRunner.IsRunning())
                {
                    LOG.Warn("Connection restored processing the pending events.");
                    List<Models.Events.Event> FailureEventsList = EventProcessor.ProcessRealtimeEvents();
                    if (FailureEventsList.Count > 0)
                    {
                        EventProcessor.FailureHandle(FailureEventsList);
                    }

                    //Stop the timer 
                    StopTimer();
                    LOG.Warn("Timer is stopped.");

                }
            }
            catch (Exception err)
            {
                LOG.Error("Error during OnTimer() Tolerance time. Error Message: " + err.ToString());

            }
        }


        /// <summary>
        /// Each tick refreshes the MTR state. On success it stops itself and starts the delta
        /// checker, removing the handler before adding it so repeated hand-offs keep one
        /// subscription. Each failure increments the count, and at 5 failures it stops; with the
        /// default 30-minute interval that is about 150 minutes.
        /// </summary>
        public void On_MTRCheckerTimer(Object sender, ElapsedEventArgs args)
        {
            try
            {
                LOG.Info("On_MTRCheckerTimer(): Begin.");

                CheckMTRConnection();
                PeripheralsChangeEvent.LogCaaSDeviceType();

                if (MTRPipeClientRunner.bIsMTRConnected)
                {
                    _MTRCheckerTimer.Stop();
                    LOG.Info("On_MTRCheckerTimer stopped. MTR System is Live");

                    long iTimerTimeIntervalinMins = 3;

                    // The default is 3 minutes, or 180,000 ms.
                    iTimerTimeIntervalinMins = TaConfigurationFile.Instance.ReadInt("CaaS.Timers.MTRDeltaChecker") ?? 3;
                    _MTRDeltaCheckerTimer.Interval = 60000 * iTimerTimeIntervalinMins;  // Read from Config  
                    _MTRDeltaCheckerTimer.Elapsed -= new ElapsedEventHandler(On_MTRDeltaCheckerTimer);
                    _MTRDeltaCheckerTimer.Elapsed += new ElapsedEventHandler(On_MTRDeltaCheckerTimer);
                    MTR_Delta_Check_Failed_Count = 0;
                    _MTRDeltaCheckerTimer.Start();
                    LOG.Info("Set up a On_MTRDeltaCheckerTimer that triggers in every " + iTimerTimeIntervalinMins + " minutes.");

                }
                else
                {
                    MTR_Check_Failed_Count += 1;
                }

                if (MTR_Check_Failed_Count >= 5)
                {
                    _MTRCheckerTimer.Stop();
                    LOG.Info("On_MTRCheckerTimer stopped. Threshold exceeded.");
                }

            }
            catch (Exception MCheckerTimerErr)
            {
                LOG.Error("Error during On_MTRCheckerTimer() Tolerance time. Error Message: " + MCheckerTimerErr.ToString());

            }
            LOG.Info("On_MTRCheckerTimer(): End.");
        }

        /// <summary>
        /// Static, so it is shared by every ConnectionTimer instance; SetTimerForConfigRead and the
        /// delta checker reset it.
        /// </summary>
        private static int MTR_Check_Failed_Count { get; set; }

        /// <summary>
        /// A connected tick resets the failure count. When baseline is enabled and SettingsTracker
        /// differs from its clone by Equals, the tick sends the baseline. Five consecutive failed
        /// ticks, 15 minutes at the default interval, stop this timer and restart the MTR checker
        /// with a reset count.
        /// </summary>
        public void On_MTRDeltaCheckerTimer(Object sender, ElapsedEventArgs args)
        {
            try
            {
                LOG.Info("On_MTRDeltaCheckerTimer(): Begin.");
                CheckMTRConnection();
                PeripheralsChangeEvent.LogCaaSDeviceType();
                if (MTRPipeClientRunner.bIsMTRConnected)
                {
                    MTR_Delta_Check_Failed_Count = 0;
                    if (Properties.SliceLoader.IsBaselineEnabled())
                    {
                        //Send delta changes to MTR
                        if (!PeripheralsChangeEvent.SettingsTracker.Equals(PeripheralsChangeEvent.SettingsTrackerClone))
                        {
                            //Call Send Baseline
                            LOG.Info("On_MTRDeltaCheckerTimer() MTR Delta Found.");
                            PeripheralsChangeEvent.SendBaseline();

                        }
                    }
                }
                else
                {
                    MTR_Delta_Check_Failed_Count += 1;
                }

                if (MTR_Delta_Check_Failed_Count >= 5)
                {
                    _MTRDeltaCheckerTimer.Stop();
                    LOG.Info("On_MTRDeltaCheckerTimer() stopped. Threshold exceeded.");

                    MTR_Check_Failed_Count = 0;
                    _MTRCheckerTimer.Start();
                    LOG.Info("Started On_MTRCheckerTimer");

                }

            }
            catch (Exception MDeltaCheckerTimererr)
            {
                LOG.Error("Error during On_MTRDeltaCheckerTimer() Tolerance time. Error Message: " + MDeltaCheckerTimererr.ToString());

            }
            LOG.Info("On_MTRDeltaCheckerTimer(): End.");
        }

        /// <summary>
        /// The connection flag is set here only on the refresh path, and a false refresh leaves it
        /// unchanged. A null pipe client converts to false and takes the reconnect path, which
        /// leaves the flag to GenerateMTRConnectionForEvent.
        /// </summary>
        private void CheckMTRConnection()
        {
            if (!Convert.ToBoolean(MTRPipeClientRunner.MTRpipeClient?.IsConnected))
            {
                //If connection failed
                if (MTRPipeClientRunner.GenerateMTRConnectionForEvent() != Response.Success)
                {
                    LOG.Warn("still MTR is not connected. Using default one.");
                    return;
                }
            }
            else
            {
                if (MTRPipeClientRunner.RefreshtheMTRConnection()) // refresh to a live connection in case wiautosvc.exe was not triggered when this process started
                {
                    MTRPipeClientRunner.bIsMTRConnected = true;
                }
            }
        }


        /// <summary>
        /// Counts consecutive failed delta checks; it is static and shared, like
        /// MTR_Check_Failed_Count.
        /// </summary>
        private static int MTR_Delta_Check_Failed_Count { get; set; }
    }
}
