/*
 * Passes device records and settings trackers to the TechPulse pipe. Each GeneratePayload overload
 * makes sure a pipe connection exists, then returns the result of SendEvent.
 */
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.PeripheralsSetting;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.PipeClientRunner;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Properties;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Providers;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Utils;
using System;


namespace IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Payload
{
    /// <summary>
    /// Sends device and settings payloads to TM. When it cannot connect, it starts its single
    /// one-minute retry timer and reports failure so the caller can save the event.
    /// </summary>
    public class EventPayloadCreator
    {
        private static readonly ILog LOG = LogManager.GetLogger(typeof(EventPayloadCreator));
        /// <summary>
        /// Shared by both overloads. StartTimer removes the OnTimer handler before adding it, so
        /// repeated connection failures restart one timer rather than stacking handlers.
        /// </summary>
        private static readonly ConnectionTimer _retryTimer = new ConnectionTimer();

        /// <summary>
        /// Returns false when the pipe is down and reconnecting fails, when SendEvent fails, or on
        /// any exception. Only the reconnect failure starts the retry timer.
        /// </summary>
        public static bool GeneratePayload(PnPDeviceDataClass payloadData)
        {
            try
            {
                LOG.Info("GeneratePayload(): Begin.");

                LOG.Warn($"Payload {payloadData} ");

                if (!TechPulsePipeClientRunner.IsRunning())
                {
                    //If connection failed
                    if (TechPulsePipeClientRunner.GenerateConnectionForEvent() != Response.Success)
                    {
                        _retryTimer.StartTimer();
                        return false;
                    }
                }
                //process pending
                return TechPulsePipeClientRunner.SendEvent(payloadData);

            }
            catch (Exception ex)
            {
                LOG.Error("Error during Generate Paylaod _ISettingsTracker. Error Message: " + ex.ToString());
            }

            return false;
        }

        public static bool GeneratePayload(SettingTracker settingsTracker)
        {
            try
            {
                // With baseline disabled, the method reports success without sending anything, so
                // the result gives no cause to save or retry the settings.
                if (!Properties.SliceLoader.IsBaselineEnabled())
                {
                    LOG.Warn("Baseline is not enabled. Please update the Config if required.");
                    return true;
                }

                LOG.Info("GeneratePayload(_ISettingsTracker): Begin.");

                if (!TechPulsePipeClientRunner.IsRunning())
                {
                    //If connection failed
                    if (TechPulsePipeClientRunner.GenerateConnectionForEvent() != Response.Success)
                    {
                        _retryTimer.StartTimer();
                        return false;
                    }
                }

                //process pending
                return TechPulsePipeClientRunner.SendEvent(settingsTracker);

            }
            catch (Exception ex)
            {
                LOG.Error("Error during Generate Payoad _ISettingsTracker. Error Message: " + ex.ToString());
            }

            return false;
        }


    }
}
