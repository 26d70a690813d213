/*
 * Custom actions that time the installation and report its outcome as a telemetry event.
 * SetStartProperty must run first, storing the current local time in the APPSTARTTIME session
 * property. The error, cancel and success actions each send one event whose start time and
 * duration are read back from that property. Every action returns Success, so reporting never
 * changes the installation result.
 */
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Fenvato.Smartpoint.WiX.CustomActions
{
    public class SmartpointFinishAction
    {

        [CustomAction]
        public static ActionResult SetStartProperty(Session session)
        {
            try
            {
                // Formatted with the invariant culture so the stored text does not depend on the
                // machine's culture settings.
                string installStartTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
                session.Log("Begin SetStartProperty action at {0}:", installStartTime);

                session["APPSTARTTIME"] = installStartTime;

            }
            catch (Exception ex)
            {
                ApplicationInsightsHelper.CaptureExceptionTelemetryData(ex);
                session.Log("ERROR in custom action SetStartProperty {0}", ex.ToString());
            }

            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult UpdateActionsOnError(Session session)
        {
            string msg = "Fail";
            ApplicationInsightsHelperSendEvent(session, msg);
            session.Log("Smartpoint UpdateActionsOnError action {0}:", msg);

            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult UpdateActionsOnCancel(Session session)
        {
            string msg = "Cancel";
            ApplicationInsightsHelperSendEvent(session, msg);
            session.Log("Smartpoint UpdateActionsOnCancel action {0}:", msg);

            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult UpdateActionsOnSuccess(Session session)
        {
            string msg = "Success";
            ApplicationInsightsHelperSendEvent(session, msg);
            session.Log("Smartpoint UpdateActionsOnSuccess action {0}:", msg);

            return ActionResult.Success;
        }

        /// <summary>
        /// Install Duration is now minus the parsed APPSTARTTIME, made non-negative by Duration().
        /// For example, a start of 10:00:00.000 and an end of 10:03:30.500 give 00:03:30.5. Source
        /// is Quick Install only when ISQUICKINSTALL is exactly 1.
        /// </summary>
        private static void ApplicationInsightsHelperSendEvent(Session session, string action)
        {
            bool? existingCustomer = IsExistingProCustomer(session);

            string installEnd = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            ApplicationInsightsHelper.SendEvent(new Dictionary<string, object>
            {
                 { "Category",  "Smartpoint Installation" }, //log it as Event not page view
                 {"Version", session["ProductVersion"] },
                 {"Source",  session["ISQUICKINSTALL"] == "1" ? "Quick Install" : "Standard Install" },
                 {"Install Duration", DateTime.Now.Subtract(Convert.ToDateTime(session["APPSTARTTIME"])).Duration() },
                 {"Start Time", session["APPSTARTTIME"] },
                 {"End Time", installEnd },
                 {"ExistingProCustomer", existingCustomer },
                 {"Message", action }
            }, "Smartpoint Installation");
        }

        /// <summary>
        /// Returns null when GLOBALLICENSEKEY or LICENSEKEY is empty, or when the check throws.
        /// Otherwise returns true when CryptoHelper.VerifyHash reports no match for the pair, and
        /// false when it matches.
        /// </summary>
        private static bool? IsExistingProCustomer(Session session)
        {
            bool? existingProCustomer = null;
            try
            {
                string globalLicKey = session["GLOBALLICENSEKEY"];
                string licKey = session["LICENSEKEY"];
                if (!string.IsNullOrEmpty(globalLicKey) && !string.IsNullOrEmpty(licKey))
                {
                    existingProCustomer = !CryptoHelper.VerifyHash(licKey, globalLicKey);
                }
            }
            catch (Exception)
            {
                existingProCustomer = null;
            }
            return existingProCustomer;
        }
    }
}
