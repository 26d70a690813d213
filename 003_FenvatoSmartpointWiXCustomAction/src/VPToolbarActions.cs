/*
 * Custom actions that add or remove a toolbar button in VPToolbar.xml inside SWDIR. They do it by
 * running an executable from SWDIR with an action file built from an embedded XML resource. The
 * add actions first make sure VPToolbar.xml exists, copying a default from an embedded resource
 * when it is missing; the remove actions skip that step. Building the action file means replacing
 * three placeholders with full paths under INSTALLLOCATION, writing the result to a temporary
 * file, and waiting for the tool to finish before deleting that file. The preview and normal
 * variants run identical steps and differ only in the resource name each caller passes in.
 */
using Microsoft.Deployment.WindowsInstaller;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Fenvato.Smartpoint.WiX.CustomActions
{
    /// <summary>
    /// Handles VP Toolbar icon add / remove
    /// </summary>
    public class VPToolbarActions
    {
        [CustomAction]
        public static ActionResult AddButtonToGalileoDesktop(Session session)
        {
            session.Log("Adding button to the View Point Toolbar...");

            string resourceFileName = "AddToolbarButton.xml";

            // Has to run before the modification so the tool has a toolbar file to edit.
            CheckVPToolbarFile(session);
            ModifyVPToolbarFile(session, resourceFileName);

            session.Log("Button added to the View Point Toolbar...");
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult RemoveButtonFromGalileoDesktop(Session session)
        {
            session.Log("Removing button to the View Point Toolbar...");

            string resourceFileName = "RemoveToolbarButton.xml";

            ModifyVPToolbarFile(session, resourceFileName);

            session.Log("Button removed to the View Point Toolbar...");
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult AddPreviewButtonToGalileoDesktop(Session session)
        {
            session.Log("Adding preview button to the View Point Toolbar...");

            string resourceFileName = "AddToolbarButtonPreview.xml";

            CheckVPToolbarFile(session);
            ModifyVPToolbarFilePreview(session, resourceFileName);

            session.Log("Button preview added to the View Point Toolbar...");
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult RemovePreviewButtonFromGalileoDesktop(Session session)
        {
            session.Log("Removing preview button to the View Point Toolbar...");

            string resourceFileName = "RemoveToolbarButtonPreview.xml";

            ModifyVPToolbarFilePreview(session, resourceFileName);

            session.Log("Button preview removed to the View Point Toolbar...");
            return ActionResult.Success;
        }

        private static void CheckVPToolbarFile(Session session)
        {
            string swdir = session["SWDIR"];
            session.Log("swdir = " + swdir);

            // Plain concatenation, so SWDIR must end with a separator.
            string vpToolbarPath = swdir + "VPToolbar.xml";
            session.Log("vpToolbarPath = " + vpToolbarPath);

            bool vpToolbarExists = File.Exists(vpToolbarPath);
            session.Log("VPToolbar.xml exists = " + vpToolbarExists);

            if (!vpToolbarExists)
            {
                var assembly = Assembly.GetExecutingAssembly();
                // Manifest resource names take the form assembly name plus "." plus file name, for
                // example assembly "A" gives "A.VPToolbar.xml". If the resource is missing, the
                // stream is null and the StreamReader constructor throws.
                string resourceFileName = assembly.GetName().Name + ".VPToolbar.xml";
                session.Log("fileResourcePath = " + resourceFileName);
                string resourceContent = string.Empty;

                using (Stream stream = assembly.GetManifestResourceStream(resourceFileName))
                using (StreamReader reader = new StreamReader(stream))
                {
                    resourceContent = reader.ReadToEnd();
                }
                session.Log("Temporal file created");

                // Reached only when the file does not already exist, so an existing toolbar file
                // is never overwritten here.
                using (var fileStream = File.Create(vpToolbarPath))
                {
                    using (var sourceFile = new StreamWriter(fileStream))
                    {
                        sourceFile.Write(resourceContent);
                        sourceFile.Flush();
                    }
                }
            } 
        }

        private static void ModifyVPToolbarFile(Session session, string fileName)
        {
            session.Log("Creating temporal file...");
            var assembly = Assembly.GetExecutingAssembly();
            // The resource name is built the same way as in CheckVPToolbarFile, using the file
            // name passed in by the caller.
            string resourceFileName = assembly.GetName().Name + "." + fileName;
            session.Log("fileResourcePath = " + resourceFileName);
            string fileContent = string.Empty;
            using (Stream stream = assembly.GetManifestResourceStream(resourceFileName))
            using (StreamReader reader = new StreamReader(stream))
            {
                fileContent = reader.ReadToEnd();
            }
            session.Log("Temporal file created");

            string swdir = session["SWDIR"];
            session.Log("swdir = " + swdir);

            // %PATHTOEXE% points to the startup executable when it is installed and to the app
            // executable otherwise. For example, "C:\App" with the startup executable present
            // gives "C:\App\Fenvato.Smartpoint.Startup.exe".
            bool isStartupPresent = File.Exists(Path.Combine(session["INSTALLLOCATION"], "Fenvato.Smartpoint.Startup.exe"));
            string installdir = Path.Combine(session["INSTALLLOCATION"], isStartupPresent ? "Fenvato.Smartpoint.Startup.exe" : "Fenvato.Smartpoint.App.exe");
            session.Log("installdir = " + installdir);

            session.Log(" fileContent = " + fileContent + " (before transformation)");
            // "%PATHTOEXE%" needs a "%" right after "EXE", so it never matches inside
            // "%PATHTOEXESTARTUP%" or "%PATHTOEXEAPP%", and the order of the three replacements
            // does not matter.
            fileContent = fileContent.Replace("%PATHTOEXE%", installdir);
            session.Log(" fileContent = " + fileContent + " (after transformation)");

            // These two paths are fixed, whichever executable is actually present.
            string pathToStartup = Path.Combine(session["INSTALLLOCATION"], "Fenvato.Smartpoint.Startup.exe");
            string pathToSmartpointApp = Path.Combine(session["INSTALLLOCATION"], "Fenvato.Smartpoint.App.exe");

            fileContent = fileContent.Replace("%PATHTOEXESTARTUP%", pathToStartup);
            fileContent = fileContent.Replace("%PATHTOEXEAPP%", pathToSmartpointApp);

            // GetTempFileName creates an empty file with a unique name; the writer below then
            // overwrites it.
            string newActionFilePath = Path.GetTempFileName();
            session.Log(" newActionFilePath = " + newActionFilePath);

            using (StreamWriter sourceFile = new StreamWriter(newActionFilePath))
            {
                sourceFile.Write(fileContent);
                sourceFile.Flush();
            }

            // The tool is given the action file path in quotes, so paths containing spaces stay as
            // one argument. WaitForExit keeps the file in place until the tool has finished
            // reading it.
            Process p = new Process();
            p.StartInfo.FileName = swdir + @"XmlJustify.exe";
            p.StartInfo.Arguments = "/actionfile:\"" + newActionFilePath + "\"";
            p.Start();
            p.WaitForExit();

            session.Log("Removing temporal file...");
            // The file is deleted only on this path; an exception in an earlier step leaves it in
            // the temp folder.
            if (File.Exists(newActionFilePath))
            {
                File.Delete(newActionFilePath);
            }
            session.Log("Temporal file removed");
        }

        /// <summary>
        /// Same steps as ModifyVPToolbarFile; only the resource name passed in by the caller
        /// differs.
        /// </summary>
        private static void ModifyVPToolbarFilePreview(Session session, string fileName)
        {
            session.Log("Creating temporal file...");
            var assembly = Assembly.GetExecutingAssembly();
            string resourceFileName = assembly.GetName().Name + "." + fileName;
            session.Log("fileResourcePath = " + resourceFileName);
            string fileContent = string.Empty;
            using (Stream stream = assembly.GetManifestResourceStream(resourceFileName))
            using (StreamReader reader = new StreamReader(stream))
            {
                fileContent = reader.ReadToEnd();
            }
            session.Log("Temporal file created");

            string swdir = session["SWDIR"];
            session.Log("swdir = " + swdir);

            bool isStartupPresent = File.Exists(Path.Combine(session["INSTALLLOCATION"], "Fenvato.Smartpoint.Startup.exe"));
            string installdir = Path.Combine(session["INSTALLLOCATION"], isStartupPresent ? "Fenvato.Smartpoint.Startup.exe" : "Fenvato.Smartpoint.App.exe");
            session.Log("installdir = " + installdir);

            session.Log(" fileContent = " + fileContent + " (before transformation)");
            fileContent = fileContent.Replace("%PATHTOEXE%", installdir);
            session.Log(" fileContent = " + fileContent + " (after transformation)");
            
            string pathToStartup = Path.Combine(session["INSTALLLOCATION"], "Fenvato.Smartpoint.Startup.exe");
            string pathToSmartpointApp = Path.Combine(session["INSTALLLOCATION"], "Fenvato.Smartpoint.App.exe");

            fileContent = fileContent.Replace("%PATHTOEXESTARTUP%", pathToStartup);
            fileContent = fileContent.Replace("%PATHTOEXEAPP%", pathToSmartpointApp);

            string newActionFilePath = Path.GetTempFileName();
            session.Log(" newActionFilePath = " + newActionFilePath);

            using (StreamWriter sourceFile = new StreamWriter(newActionFilePath))
            {
                sourceFile.Write(fileContent);
                sourceFile.Flush();
            }

            Process p = new Process();
            p.StartInfo.FileName = swdir + @"XmlJustify.exe";
            p.StartInfo.Arguments = "/actionfile:\"" + newActionFilePath + "\"";
            p.Start();
            p.WaitForExit();

            session.Log("Removing temporal file...");
            if (File.Exists(newActionFilePath))
            {
                File.Delete(newActionFilePath);
            }
            session.Log("Temporal file removed");
        }
    }
}
