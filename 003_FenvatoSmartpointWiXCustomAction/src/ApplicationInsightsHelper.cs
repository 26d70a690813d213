using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Microsoft.ApplicationInsights.DataContracts;
using Fenvato.TravelData.Helpers;

namespace Fenvato.Smartpoint.WiX.CustomActions
{
    /// <summary>
    /// Static access to one shared ApplicationInsightsClient. Session and user ids set through
    /// SendEvent stay on that client for all later telemetry.
    /// </summary>
    public static class ApplicationInsightsHelper
    {

        #region Constant Variables

        //Don't change the below constant values.
        private const string Category = "Category";
        private const string MessageType = "Message Type";

        //Don't change the below default constant values or add any other constant variables here
        private const string DefaultTraceName = "Trace";
        private const string DefaultMetricName = "Metric";
        private const string DefaultDependencyName = "Dependency";
        private const string DefaultCommandName = "Command";
        private const string Message = "Message";
        private const string MessageDetails = "Message Details";
        private const string SessionId = "Session Id";
        private const string LoginId = "Login Id";
        private const string AnalyticsEnabled = "Analytics Enabled";
        private const string ScreenName = "Screen Name";

        #endregion

        /// <summary>
        /// Keys listed here are never copied into telemetry properties.
        /// </summary>
        private static readonly string[] PropertiesToSkip = new string[] { ScreenName };

        private static readonly ApplicationInsightsClient Client;
        /// <summary>
        /// Runs once, on first use. If the decrypted key is null or empty, the client constructor
        /// throws and the type initializer fails. Every later call into this class then throws
        /// TypeInitializationException.
        /// </summary>
        static ApplicationInsightsHelper()
        {
            Client = new ApplicationInsightsClient(
                EncryptionHelper.DecryptStringAES(ConfigurationManager.AppSettings["ApplicationInsightInstrumentationKeyProd"], EncryptionHelper.Key));
        }

        /// <summary>
        /// This function is used to insert/track the client telemetry details in azure managed Application insights
        /// </summary>
        /// <param name="message">telemetry message want to log</param>
        /// <param name="category">telemetry category about message</param>
        public static void CaptureTelemetryData(string message, string category)
        {
            var eventData = new EventTelemetry
            {
                Name = category
            };
            //Set Properties
            eventData.Properties[Message] = message;
            eventData.Properties[Category] = category;

            //Send Event
            Client.SendEvent(eventData);
            // Each send is flushed at once, so no item stays buffered in the client.
            Client.Flush();

        }

        /// <summary>
        /// This function is used to insert/track the client exception details in azure managed Application insights.
        /// </summary>
        /// <param name="ex">Exception details to log in application insights</param>
        public static void CaptureExceptionTelemetryData(Exception ex)
        {
            var exceptionData = new ExceptionTelemetry()
            {
                Exception = ex
            };

            //Set Mandatory property
            exceptionData.Properties[ApplicationInsightsHelper.Category] = "Smartpoint Installation";

            //Send Exception
            Client.SendException(exceptionData);
            Client.Flush();
        }


        /// <summary>
        /// This function is used to insert/track telemetry event details in Microsoft-managed azure application insights.
        /// </summary>
        /// <param name="parameters">base holder class which contains all details about sent event</param>
        /// <param name="category">Category of the event in string format</param>
        public static void SendEvent(IDictionary<string, object> parameters, string category)
        {
            // A null dictionary or an empty category drops the event without any report.
            if (parameters == null || string.IsNullOrEmpty(category))
            {
                //Data is mandatory hence return
                return;
            }

            var eventData = CreateEventTelemetry(parameters);

            if (eventData != null)
            {
                //Set Parameters
                eventData.Name = category;

                //Set Mandatory property
                eventData.Properties[Category] = parameters.ContainsKey(Category) ? parameters[Category].ToString() : category;

                //Send Event
                Client.SendEvent(eventData);
                Client.Flush();
            }
        }



        /// <summary>
        /// Never returns null. With an empty dictionary the event comes back with no name and no
        /// properties.
        /// </summary>
        private static EventTelemetry CreateEventTelemetry(IDictionary<string, object> properties)
        {
            var eventData = new EventTelemetry();

            if (properties != null && properties.Count > 0)
            {

                if (properties.ContainsKey(Category) && properties[Category] != null)
                {
                    eventData.Name = properties[Category].ToString();
                }
                else
                {
                    eventData.Name = DefaultTraceName;
                }

                // Changes the shared client's session and user ids, so they persist across later
                // events until replaced.
                SetUserSession(properties);

                SetProperties(properties, eventData);
            }

            return eventData;
        }




        private static void SetUserSession(IDictionary<string, object> properties)
        {

            if (properties != null && Client != null)
            {

                if (properties.ContainsKey(SessionId) && properties[SessionId] != null)
                {
                    Client.SessionId = properties[SessionId].ToString();
                }

                if (properties.ContainsKey(LoginId) && properties[LoginId] != null)
                {
                    Client.UserId = properties[LoginId].ToString();
                }

            }

        }


        private static void SetProperties(IDictionary<string, object> properties, ISupportProperties telemetry)
        {


            if (properties != null && telemetry != null)
            {

                foreach (var parameter in properties)
                {

                    // Values are stored as ToString() text: a TimeSpan of 2.5 seconds becomes
                    // "00:00:02.5000000" and a bool becomes "True". Null values are skipped.
                    if (!PropertiesToSkip.Contains(parameter.Key) && parameter.Value != null)
                    {
                        telemetry.Properties[parameter.Key] = parameter.Value.ToString();
                    }

                }

            }

        }


    }

}
