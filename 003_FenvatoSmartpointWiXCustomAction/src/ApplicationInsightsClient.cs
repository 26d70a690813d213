using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;

using System;

namespace Fenvato.Smartpoint.WiX.CustomActions
{
    /// <summary>
    /// Wraps one TelemetryClient. Each Send method routes a failed Track call to SendException,
    /// which swallows everything, so these methods do not throw from tracking.
    /// </summary>
    public class ApplicationInsightsClient
    {
        private TelemetryClient telemetryClient;
        private string _sessionId;
        private string _userId;

        /// <summary>
        /// This constructor will initialize the telemetry client with its required properties
        /// </summary>
        /// <param name="instrumentationId">Microsoft application insights instrumentation Id</param>
        public ApplicationInsightsClient(string instrumentationId)
        {
            // A null or empty key stops construction with an ArgumentException.
            if (string.IsNullOrEmpty(instrumentationId))
            {
                throw new ArgumentException("The instrumentation Id parameter should not be null or empty");
            }

            InstrumentationKey = instrumentationId;
            _sessionId = Guid.NewGuid().ToString();

            // The parameterless TelemetryClient below reads TelemetryConfiguration.Active, so the
            // key must be set there first. This also changes the key for any other client in the
            // process that uses the active configuration.
            TelemetryConfiguration.Active.InstrumentationKey = InstrumentationKey;

            telemetryClient = new TelemetryClient();
            // The default user id is the USERNAME environment variable, which is null if unset.
            // Setting UserId later replaces it.
            telemetryClient.Context.User.Id = Environment.GetEnvironmentVariable("USERNAME");
            // This reads the GUID assigned above, so _sessionId must be set before this line.
            telemetryClient.Context.Session.Id = SessionId;
            telemetryClient.Context.Device.OperatingSystem = Environment.OSVersion.ToString();
        }

        /// <summary>
        /// This is a function property to Set/Get Session Id which holds User session Id
        /// </summary>
        public string SessionId
        {
            get => _sessionId;
            set
            {
                _sessionId = value;
                // The guard keeps the setter from throwing when there is no client context. The
                // field is updated either way.
                if (telemetryClient != null && telemetryClient.Context != null)
                {
                    telemetryClient.Context.Session.Id = _sessionId;
                }
            }
        }

        /// <summary>
        /// This is a function property to Set/Get User Id which holds User authenticaed Id
        /// </summary>
        public string UserId
        {
            get => _userId;
            set
            {
                _userId = value;
                if (telemetryClient != null && telemetryClient.Context != null)
                {
                    telemetryClient.Context.User.Id = _userId;
                }
            }
        }

        /// <summary>
        /// This is a function property which holds applicaion insights instrumentation key
        /// </summary>
        public string InstrumentationKey { get; set; }


        /// <summary>
        /// This function is used to push an event to azure managed Application insights INSTANCE.
        /// </summary>
        /// <param name="eventData">INSTANCE of ITelemetry interface</param>
        public void SendEvent(EventTelemetry eventData)
        {
            try
            {
                telemetryClient.TrackEvent(eventData);
            }
            catch (Exception ex)
            {
                // SendException never throws, so a failing TrackEvent is reported rather than
                // propagated.
                SendException(new ExceptionTelemetry(ex));
            }
        }


        /// <summary>
        /// This function is used to push an exception to azure managed Application insights INSTANCE.
        /// </summary>
        /// <param name="exception">INSTANCE of ITelemetry interface</param>
        public void SendException(ExceptionTelemetry exception)
        {
            try
            {
                telemetryClient.TrackException(exception);
            }
            catch
            {
                //eat the exception so that the dependent code will not breaks or will not affect applicaion flow
            }
        }


        /// <summary>
        /// This function is used to push a metric to azure managed Application insights INSTANCE.
        /// </summary>
        /// <param name="metric">INSTANCE of ITelemetry interface</param>
        public void SendMetric(MetricTelemetry metric)
        {
            try
            {
                telemetryClient.TrackMetric(metric);
            }
            catch (Exception ex)
            {
                SendException(new ExceptionTelemetry(ex));
            }
        }

        /// <summary>
        /// This function is used to push a trace to azure managed Application insights INSTANCE.
        /// </summary>
        /// <param name="trace">INSTANCE of ITelemetry interface</param>
        public void SendTrace(TraceTelemetry trace)
        {
            try
            {
                telemetryClient.TrackTrace(trace);
            }
            catch (Exception ex)
            {
                SendException(new ExceptionTelemetry(ex));
            }
        }


        /// <summary>
        /// This function is used to push a page view to azure managed Application insights INSTANCE.
        /// </summary>
        /// <param name="pageView">INSTANCE of ITelemetry interface</param>
        public void SendPageView(PageViewTelemetry pageView)
        {
            try
            {
                telemetryClient.TrackPageView(pageView);
            }
            catch (Exception ex)
            {
                SendException(new ExceptionTelemetry(ex));
            }
        }


        /// <summary>
        /// This function is used to push a dependency to azure managed Application insights INSTANCE.
        /// </summary>
        /// <param name="dependency">INSTANCE of ITelemetry interface</param>
        public void SendDependency(DependencyTelemetry dependency)
        {
            try
            {
                telemetryClient.TrackDependency(dependency);
            }
            catch (Exception ex)
            {
                SendException(new ExceptionTelemetry(ex));
            }
        }

        /// <summary>
        /// This function is used to Flush the unsent telemetry data if there is any
        /// </summary>
        public void Flush()
        {
            // Flush and Close both only flush. Neither disposes the client, so the object stays
            // usable after Close.
            telemetryClient.Flush();
        }

        /// <summary>
        /// This function is used to flush any unsent telemetry data before closing
        /// </summary>
        public void Close()
        {
            telemetryClient.Flush();
        }
    }
}
