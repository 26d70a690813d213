/*
 * Installer custom actions that maintain QuickCommandsTriggers.xml in the install folder.
 * BackupUserQuickCommands copies the user's existing file to a fixed name in the temp folder.
 * AddQuickCommands later loads the installed file, appends relay commands for each feature
 * property that is set, merges in backed-up commands whose names are not already present, saves
 * the file and deletes the backup. The merge depends on the backup action having run first.
 * UndoQuickCommandsActions removes the backup and hands off to
 * SmartpointFinishAction.UpdateActionsOnCancel.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Deployment.WindowsInstaller;

namespace Fenvato.Smartpoint.WiX.CustomActions
{
    public class QuickCommandsAction
    {
        const string FileName = "QuickCommandsTriggers.xml"; 
        /// <summary>
        /// This file lives in the current user's temp folder and is shared by the backup, merge and
        /// undo actions, so all three must agree on this name.
        /// </summary>
        const string TempFileName = "QuickCommandsTriggers.xml.temp";
        [CustomAction]
        public static ActionResult AddQuickCommands(Session session)
        {
            session.Log("Adding Relays to Quick Commands.....");
            // The file path is built by plain concatenation, so INSTALLLOCATION must end with a
            // separator. For example, C:\App\ gives C:\App\QuickCommandsTriggers.xml.
            string installLocation = session.CustomActionData["INSTALLLOCATION"];
            session.Log(installLocation);
            string quickCommandInstallationFile = $"{installLocation}{FileName}" ;
            session.Log("quickCommandFile= " + quickCommandInstallationFile);
            string tempQuickCommandFileName = Path.GetTempPath() + TempFileName; 
            session.Log("tempQuickCommandFileName= " + tempQuickCommandFileName);
            // Any exception, including a missing or malformed XML file, is logged and swallowed.
            // The action still returns Success, so a failure here does not stop the installation.
            try
            {
                UpdateApplicationQuickCommands(session, installLocation, quickCommandInstallationFile, tempQuickCommandFileName);
            }
            catch (Exception e)
            {
                ApplicationInsightsHelper.CaptureExceptionTelemetryData(e);
                session.Log("Error Occured: " + e.Message);
            }

            session.Log("Relay Quick Commands added ...");
            return ActionResult.Success;
        }

        private static void UpdateApplicationQuickCommands(Session session, string installLocation, string quickCommandInstallationFile, string tempQuickCommandFileName)
        {
            SaveFile(quickCommandInstallationFile, session, installLocation, tempQuickCommandFileName);
            session.Log("deleting " + tempQuickCommandFileName);
            // This delete is reached only when SaveFile returns normally. If SaveFile throws, the
            // backup stays in the temp folder.
            DeleteFile(tempQuickCommandFileName);
            session.Log("delete success");
        }

        private static void SaveFile(string path, Session session, string installLocation, string tempQuickCommandFileName)
        {
            session.Log("Saving File: " + path);
            var xdoc = XDocument.Load(path);
            session.Log(xdoc.ToString());
            if (xdoc.Root != null)
            {
                // The file is saved after the relay commands are added and again after the merge.
                // If the merge throws, the relay additions are already on disk.
                AddAllRelayCommands(session, installLocation, xdoc);
                xdoc.Save(path);

                AddCustomizedQuickCommands(session, tempQuickCommandFileName, xdoc);
                xdoc.Save(path);

                session.Log(xdoc.ToString());
                session.Log(path + " xml file saved properly");
            }
        }

        private static void AddCustomizedQuickCommands(Session session, string tempQuickCommandFileName, XDocument xdoc)
        {
            if (!string.IsNullOrEmpty(tempQuickCommandFileName))
            {
                session.Log("ADDING THE REST OF QUICK COMMANDS");
                if (File.Exists(tempQuickCommandFileName))
                {
                    session.Log(tempQuickCommandFileName + " THIS EXISTS");
                    var tempXdoc = XDocument.Load(tempQuickCommandFileName);
                    session.Log(tempXdoc.ToString());
                    if (tempXdoc.Root != null)
                    {
                        // This query is lazy and reads the Name attribute with .Value, so a
                        // current Command without a Name attribute throws when the filter below
                        // runs.
                        var currentQuickCommands = xdoc.Root.Elements("Command").Select(e => e.Attribute("Name").Value);
                        // Commands are matched by Name alone. A backed-up command with an existing
                        // name is dropped even if its contents differ. A backed-up command with no
                        // Name attribute casts to null, never matches, and is added.
                        var extraComands = from element in tempXdoc.Root.Elements("Command")
                                           where !currentQuickCommands.Contains((string)element.Attribute("Name"))
                                           select element;

                        foreach (var extra in extraComands)
                        {
                            session.Log("add temp =" + extra.Attribute("Name").Value);
                        }
                        // The query is enumerated a second time here, once for logging above and
                        // once for the add.
                        xdoc.Root.Add(extraComands);
                    }
                }
            }
        }

        private static void AddAllRelayCommands(Session session, string installLocation, XDocument xdoc)
        {
            AddRelayQuickCommand(xdoc, "ISITINERARYCAPTURERELAY", "Relay Itinerary Capture", "#ITINERARYCAPTURE", installLocation + "itincap.ico", "itincap.exe", "Apollo", session);
            AddRelayQuickCommand(xdoc, "ISQUEUEMANAGERRELAY", "Relay Queues", "#QUEUES", installLocation + "qmgr.ico", "qmgr.exe", "Both", session);

            // A SELECTEDRELAYTYPE of exactly "1" selects the PNR and ClientFile names and
            // patterns. Any other value, including empty, selects the BF and Profile ones.
            string connectionBF = session.CustomActionData["SELECTEDRELAYTYPE"] == "1" ? "Relay PNR" : "Relay BF";
            string regExpBF = session.CustomActionData["SELECTEDRELAYTYPE"] == "1" ? "#PNR" : "#BF";
            AddRelayQuickCommand(xdoc, "ISPNRTOPROFILERELAY", connectionBF, regExpBF, installLocation + "Pnr2Pro.ico", "Pnr2Pro.exe", "Both", session);

            connectionBF = session.CustomActionData["SELECTEDRELAYTYPE"] == "1" ? "Relay ClientFile" : "Relay Profile";
            regExpBF = session.CustomActionData["SELECTEDRELAYTYPE"] == "1" ? "#CLIENTFILE" : "#PROFILE";
            AddRelayQuickCommand(xdoc, "ISPROFILEEDITORRELAY", connectionBF, regExpBF, installLocation + "ProfileM.ico", "ProfileM.exe", "Both", session);

            // The ticket exchange commands are added only when ISTICKETEXCHANGERELAY is non-empty
            // and the relay type is "1". The two calls share a name, pattern and icon but differ
            // in executable and connection. Since a command is identified by Name plus Connection,
            // both entries are kept.
            if ((!string.IsNullOrEmpty(session.CustomActionData["ISTICKETEXCHANGERELAY"]))
                    &&
                (session.CustomActionData["SELECTEDRELAYTYPE"] == "1")
                )
            {
                session.Log("ISTICKETEXCHANGERELAY " + session.CustomActionData["SELECTEDRELAYTYPE"]);
                AddElementinQuickCommandTriggers(xdoc, "Relay Ticket Exchange", "#EXCHANGE", installLocation + "Exch1G.ico", "Exch1G.exe", "Galileo", session);
                AddElementinQuickCommandTriggers(xdoc, "Relay Ticket Exchange", "#EXCHANGE", installLocation + "Exch1G.ico", "Exch1V.exe", "Apollo", session);
            }

            AddRelayQuickCommand(xdoc, "ISPRINTRECOVERYRELAY", "Relay Recovery", "#RECOVERY", installLocation + "Recovery.ico", "Recovery.exe", "Both", session);
            AddRelayQuickCommand(xdoc, "ISCUSTOMCHECKRELAY", "Relay Rules", "#RULES", installLocation + "CustChk.ico", "CustChk.exe", "Both", session);
            AddRelayQuickCommand(xdoc, "ISESTATUSRELAY", "Relay Estatus", "#ESTATUS", installLocation + "ESTATUS.ico", "ESTATUS.exe", "Both", session);

        }

        private static void AddRelayQuickCommand(XDocument xdoc, string quickRelay, string nameCommand, string regExp, string icon, string exename, string connection, Session session)
        {
            // An empty property value means the feature was not selected, so nothing is added.
            if (!string.IsNullOrEmpty(session.CustomActionData[quickRelay]))
            {
                session.Log(quickRelay);
                AddElementinQuickCommandTriggers(xdoc, nameCommand, regExp, icon, exename, connection, session);
            }
        }

        private static void AddElementinQuickCommandTriggers(XDocument xdoc, string nameCommand, string regExp, string icon, string exename, string connection, Session session)
        {
            // Every command with this name is found first, and then their Connection children are
            // checked for an exact value match. For example, an existing "Relay Queues" command
            // with connection "Both" blocks a second "Both" entry. A request with any other
            // connection appends a new element, because "Both" is compared as a plain string.
            var command = from element in xdoc.Root.Elements("Command")
                          where (string)element.Attribute("Name") == nameCommand
                          select element;
            session.Log("nameCommand=" + nameCommand);

            if (!command.Any())
            {
                session.Log("nameCommand=" + nameCommand + " +++++++CREATE++++++");
                xdoc.Root.Add(CreateQuickCommand(nameCommand, regExp, icon, exename, connection));
            }
            else
            {
                var connNode = from m in command.Descendants("Connection")
                               where m.Value == connection
                               select m;
                if (!connNode.Any())
                {
                    session.Log("nameCommand=" + nameCommand + " Conection=" + connection + " +++++++CREATE++++++");
                    xdoc.Root.Add(CreateQuickCommand(nameCommand, regExp, icon, exename, connection));
                }
                else
                {
                    session.Log("nameCommand=" + nameCommand + " +++++++EXIST++++++");
                }
            }
        }

        /// <summary>
        /// FullPath is written with the literal {{SWDIR}} prefix followed by the executable name,
        /// and the placeholder is not resolved here. Icon holds the full path passed in by the
        /// caller.
        /// </summary>
        private static XElement CreateQuickCommand(string name, string regExp, string icon, string exeName, string connection)
        {
            XElement element = new XElement("Command");
            element.SetAttributeValue("Name", name);
            element.Add(new XElement("Connection") { Value = connection });
            element.Add(new XElement("RegExp") { Value = regExp });
            element.Add(new XElement("Type") { Value = "EXE" });
            element.Add(new XElement("HasButton") { Value = "True" });
            element.Add(new XElement("HasMenuItem") { Value = "True" });
            element.Add(new XElement("Icon") { Value = icon });
            element.Add(new XElement("UseExternalBrowser") { Value = "False" });
            element.Add(new XElement("OpenInModalBrowser") { Value = "False" });
            element.Add(new XElement("FullPath") { Value = "{{SWDIR}}" + exeName });
            return element;
        }


        #region Backup user quick commands 

        [CustomAction]
        public static ActionResult BackupUserQuickCommands(Session session)
        {
            session.Log("BackupUserQuickCommands STARTED");
            // SPPATH is read directly from the session properties rather than from
            // CustomActionData. It must end with a separator for the same reason as
            // INSTALLLOCATION.
            string origin = $"{session["SPPATH"]}{FileName}"; 
            string destination = Path.GetTempPath() + TempFileName;
            // Nothing here catches exceptions, so an I/O error from the copy escapes this custom
            // action.
            BackupQuickCommand(session, origin, destination);
            return ActionResult.Success;
        }

        private static void BackupQuickCommand(Session session, string origin, string destination)
        {
            session.Log("origin quickCommandFile=" + origin + " +++++++ORIGIN FILE++++++");
            session.Log("destination quickCommandFile=" + destination + " +++++++DESTINATION FILE++++++");
            if (File.Exists(origin))
            {
                FileInfo originFileInfo = new FileInfo(origin);
                session.Log("Original file size " + originFileInfo.Length + " bytes");
            }
            // The size logs before and after the copy let the installer log show whether the
            // backup matches the original.
            CopyFile(origin, destination);
            session.Log("BackupUserQuickCommands ENDED");
            if (File.Exists(destination))
            {
                FileInfo destinationFileInfo = new FileInfo(destination);
                session.Log("Destination file size " + destinationFileInfo.Length + " bytes");
            }
        }

        [CustomAction]
        public static ActionResult UndoQuickCommandsActions(Session session)
        {
            // Deleting the backup means a later AddQuickCommands finds no temp file and merges
            // nothing from it.
            DeleteFile(Path.GetTempPath() + TempFileName);
            SmartpointFinishAction.UpdateActionsOnCancel(session);
            return ActionResult.Success;
        }

        #endregion

        #region Utility Methods

        private static void DeleteFile(string fileName)
        {
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
        }

        /// <summary>
        /// When the source file is absent, nothing happens and any existing destination file is
        /// left unchanged.
        /// </summary>
        private static void CopyFile(string oldName, string newName)
        {
            if (File.Exists(oldName))
            {
                if (File.Exists(newName))
                {
                    File.Delete(newName);
                }

                File.Copy(oldName, newName, true);
            }
        }
        #endregion
    }
}
