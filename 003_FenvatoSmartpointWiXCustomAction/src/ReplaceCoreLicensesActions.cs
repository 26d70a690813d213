/*
 * Custom actions that manage the core licenses in the LicenseRepository. ReplaceCoreLicenses first
 * deletes every license the repository reports as core, then saves each license element from the
 * licenses.xml resource embedded in this assembly. DeleteCoreLicenses performs only the deletion
 * step. Any error outside the per-license delete is logged, sent to telemetry and returns Failure.
 */
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Fenvato.Marketplace.Common;

namespace Fenvato.Smartpoint.WiX.CustomActions
{
    public class ReplaceCoreLicensesActions
    {
        [CustomAction]
        public static ActionResult ReplaceCoreLicenses(Session session)
        {
            try
            {
                var licenseRepository = new Fenvato.Marketplace.Common.LicenseRepository(
                    createHtmlContentIfDoesntExist: true);
                //Delete all the core licenses
                DeleteAllCorePlugins(licenseRepository);


                //Load the licenses defined in resource file licenses.xml and save them
                var assembly = System.Reflection.Assembly.GetExecutingAssembly();
                XDocument doc = null;
                using (Stream stream = assembly.GetManifestResourceStream("Fenvato.Smartpoint.WiX.CustomActions.licenses.xml"))
                {
                    doc = XDocument.Load(stream);
                }

                // The Select is lazy, so each license is parsed inside the save loop below. A
                // malformed element therefore throws partway through, after earlier licenses were
                // saved and after the old core licenses were already deleted.
                var licenses = doc
                    .Elements("licenses")
                    .Elements("license")
                    .Select(element => LoadLicense(element));

                foreach (var license in licenses)
                {
                    session.Log("License " + license.Guid + " saved");
                    licenseRepository.Save(license);
                }
            }
            catch (Exception ex)
            {
                ApplicationInsightsHelper.CaptureExceptionTelemetryData(ex);
                session.Log("Error Occured: " + ex.Message);
                return ActionResult.Failure;
            }

            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult DeleteCoreLicenses(Session session)
        {
            try
            {
                var licenseRepository = new Fenvato.Marketplace.Common.LicenseRepository(
                    createHtmlContentIfDoesntExist: true);

                DeleteAllCorePlugins(licenseRepository);
            }
            catch (Exception ex)
            {
                ApplicationInsightsHelper.CaptureExceptionTelemetryData(ex);
                session.Log("Error Occured: " + ex.Message);
                return ActionResult.Failure;
            }

            return ActionResult.Success;
        }

        /// <summary>
        /// A failed delete of one license is only sent to telemetry. The remaining core licenses
        /// are still attempted, and the caller never sees the error.
        /// </summary>
        private static void DeleteAllCorePlugins(Fenvato.Marketplace.Common.LicenseRepository repository)
        {
            foreach (var license in repository.ReadAllLicenses().Where(p => p.IsCore()))
            {
                try
                {
                    repository.Delete(license.Guid);
                }
                catch (Exception ex)
                {
                        ApplicationInsightsHelper.CaptureExceptionTelemetryData(ex);
                }
            }
        }

        /// <summary>
        /// Parses the license from the element's XML text through License.FromXml.
        /// </summary>
        private static License LoadLicense(XElement element)
        {
            return License.FromXml(element.ToString());
        }

    }
}
