using System;
using System.IO;
using System.Xml;
using Microsoft.Deployment.WindowsInstaller;

namespace Fenvato.Smartpoint.WiX.CustomActions
{
    public class LicenseKeyChecker
    {
        /// <summary>
        /// Was added to make sure the license key is being correctly pushed and set, This should work if the user used the license key from the MSI
        /// The gocm:Environment should contains LICENSEKEY, so that we can check for its value
        /// </summary>
        /// <param name="session"></param>
        /// <returns>Success if all goes well</returns>
        [CustomAction]
        public static ActionResult ValidateLicenseKey(Session session)
        {

            // Precedence: LICENSEKEY from the command line first, then a previous key that is not
            // just the encrypted global key, then the decrypted GLOBALLICENSEKEY.
            ActionResult result = ActionResult.Success;

            try
            {
                //Get any license key which was used by the previous installation, from /{app location}/user.config
                var previousLicenseKey = FindAndCleanAppliedLicenseKeys(session["PREVIOUSLICENSEKEY"]);
                var globalLicenseKey = session["GLOBALLICENSEKEY"];
                var licenseKey = session["LICENSEKEY"];

                //if using command line license key, use it
                if (!string.IsNullOrEmpty(licenseKey))
                {
                    session["LICENSEKEY"] = licenseKey;
                }
                else
                {
                    //check if you could find a license key from the user.config that differs from the global license key
                    if (!string.IsNullOrEmpty(previousLicenseKey) && !CryptoHelper.VerifyHash(previousLicenseKey, globalLicenseKey))
                    {
                        // VerifyHash was false here, so this key differs from the encrypted global
                        // key.
                        session["LICENSEKEY"] = previousLicenseKey;
                    }
                    else //then use the default license key that was set by the MSI
                    {
                        // GLOBALLICENSEKEY is stored encrypted. An "AES:" prefix picks AES,
                        // otherwise TripleDES is used.
                        session["LICENSEKEY"] = CryptoHelper.DecryptCipherTextToPlainText(globalLicenseKey);

                    }
                }
            }
            catch (Exception exception)
            {
                // Shows the message as an error dialog; the exception itself is not logged.
                Log(exception.Message, true, session);
                result = ActionResult.Failure;
            }

            return result;
        }

        /// <summary>
        /// Reads OverridedLicenseKey from the current user's roaming user.config, blanks it and
        /// saves the file, so an override is taken only once. This happens before the key is
        /// chosen, even if the action then fails. If the file exists without that setting,
        /// SelectSingleNode returns null and the NullReferenceException fails the action.
        /// </summary>
        private static string FindAndCleanAppliedLicenseKeys(string previousLicenseKey)
        {
            //Smartpoint user configuration path, containning ALL users settings for Smartpoint
            var smartpointUserConfigPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData),
                "Fenvato\\Fenvato.Smartpoint.Enterprise\\user.config");

            string licensKey = string.Empty;

            if (File.Exists(smartpointUserConfigPath))
            {
                var userConfig = new XmlDocument();
                userConfig.Load(smartpointUserConfigPath);

                //find and clean any previously overrided License key
                licensKey = userConfig.SelectSingleNode("//descendant::setting[@name='OverridedLicenseKey']/value").InnerText;

                //now clean
                userConfig.SelectSingleNode("//descendant::setting[@name='OverridedLicenseKey']/value").InnerText = null;
                ((XmlElement)userConfig.SelectSingleNode("//descendant::setting[@name='OverridedLicenseKey']/value")).IsEmpty = true;

                userConfig.Save(smartpointUserConfigPath);
            }

            //the user.config license key has the higher precedence
            return string.IsNullOrEmpty(licensKey) ? previousLicenseKey : licensKey;
        }

        private static void Log(string message, bool isError, Session session)
        {
            var record = new Record
            {
                FormatString = string.Format(message)
            };
            session.Message(isError ? InstallMessage.Error : InstallMessage.Info, record);
        }
    }
}
