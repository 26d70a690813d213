using Fenvato.Smartpoint.Helpers;
using Fenvato.TravelData;
using System;
using System.Reflection;
using System.Diagnostics;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Extensions
{
    /// <summary>
    /// Provides extension methods for working with air segments and NDC indicators.
    /// </summary>
    public static class AirSegmentExtensions
    {
        /// <summary>
        /// Cached reflection metadata for the AirNDCInd property.
        /// </summary>
        private static PropertyInfo airNdcProperty;

        /// <summary>
        /// Determines whether the specified status code is the same as the given value.
        /// </summary>
        public static bool IsSameAs(this string segmentStatusCode, SegmentStatusCode statusCode)
        {
            var sw = Stopwatch.StartNew();
            try
            {
                // Ordinal-style CompareTo against the enum name. A null code yields false, never
                // an exception.
                var result = segmentStatusCode?.CompareTo(statusCode.ToString()) == 0;
                Tracing.LogInformation($"NDC: IsSameAs : {segmentStatusCode ?? string.Empty} : {result}");
                return result;
            }
            finally
            {
                sw.Stop();
                Tracing.LogInformation($"NDC: IsSameAs Time Taken: {sw.ElapsedMilliseconds} ms");
            }
        }

        /// <summary>
        /// Determines whether the specified <see cref="AirSegment"/> has an NDC indicator in its "AirNDCInd" property.
        /// </summary>
        public static bool HasAirNdcIndicator(this AirSegment s)
        {
            var sw = Stopwatch.StartNew();
            try
            {
                PropertyInfo propInfo = GetAirNdcProperty();
                if (propInfo == null)
                {
                    Tracing.LogInformation("NDC: AirNDCInd property not found");
                    return false;
                }

                // Reflection lets this compile against an AirSegment type that has no such
                // property. A missing property reads as no indicator.
                var value = propInfo.GetValue(s)?.ToString();
                if (string.IsNullOrEmpty(value))
                {
                    Tracing.LogInformation("NDC: AirNDCInd is null or empty");
                    return false;
                }

                Tracing.LogInformation("NDC: AirNDCInd : " + value);
                // Only "N" counts here. "S" is accepted only by the direct GetAirNDCInd check in
                // the caller.
                return value.CompareTo("N") == 0;
            }
            catch (Exception ex)
            {
                Tracing.LogError(ex, "NDC: HasAirNdcIndicator Error: " + ex.Message);
                return false;
            }
            finally
            {
                sw.Stop();
                Tracing.LogInformation($"NDC: HasAirNdcIndicator Time Taken: {sw.ElapsedMilliseconds} ms");
            }
        }

        /// <summary>
        /// Gets the reflection <see cref="PropertyInfo"/> for the "AirNDCInd" property 
        /// </summary>
        private static PropertyInfo GetAirNdcProperty()
        {
            var sw = Stopwatch.StartNew();
            try
            {
                // Lazy cache without locking. Concurrent first calls just resolve the same
                // property more than once. A property that is absent stays null and is looked up
                // again on every call.
                if (airNdcProperty == null)
                {
                    airNdcProperty = typeof(AirSegment).GetProperty("AirNDCInd");
                }
                return airNdcProperty;
            }
            finally
            {
                sw.Stop();
                Tracing.LogInformation($"NDC: GetAirNdcProperty Time Taken: {sw.ElapsedMilliseconds} ms");
            }
        }
    }
}
