/*
 * Custom action that removes older installations, using the version in SP_FILE_VERSION from
 * CustomActionData. It returns Failure when cleaning is required but does not succeed, or when
 * anything throws. An exception's message is shown through the installer as an error message.
 */
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.Windows.Forms;

namespace Fenvato.Smartpoint.WiX.CustomActions
{
    public class VersionManager
    {
        [CustomAction]
        public static ActionResult CleanInstalledVersion(Session session)
        {
            var actionResult = ActionResult.Success;
            
            try
            {
                var helper = new RegistryHelper(session.CustomActionData["SP_FILE_VERSION"], session);

                // Because of short-circuit evaluation, CleanOlderInstalls runs only when
                // IsCleanMandatory returns true.
                if (helper.IsCleanMandatory() && !helper.CleanOlderInstalls())
                {                    
                    actionResult = ActionResult.Failure;
                }
            }
            catch (Exception ex)
            {
                Log(ex.Message, true, session);
                actionResult = ActionResult.Failure;
            }

            return actionResult;
        }

        /// <summary>
        /// Sends the text as an Error or Info installer message, depending on isError.
        /// </summary>
        private static void Log(string message, bool isError, Session session)
        {
            var record = new Record
            {
                FormatString = string.Format(message),
            };

            if (isError)
            {                
                session.Message(InstallMessage.Error, record);
            }
            else 
            {
                session.Message(InstallMessage.Info, record);
            }            
        }

        private static void ErrorMessage(string message, Session session)
        {
            var record = new Record
            {
                FormatString = string.Format(message)
            };

            // ORs the message box error icon bits into the Error message type, so the installer
            // shows an error icon with the message.
            session.Message(InstallMessage.Error | (InstallMessage)MessageBoxIcon.Error, record);
        }
    }
}
