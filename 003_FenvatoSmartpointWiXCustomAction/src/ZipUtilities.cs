/*
 * Opens a zip archive, extracts it over an install folder with a listing named after the zip, and
 * optionally deletes the zip. Also checks whether a zip file can be opened.
 */
using Microsoft.Deployment.WindowsInstaller;
using System.IO;
using System.IO.Compression;

namespace Fenvato.Smartpoint.WiX.CustomActions
{
    public class ZipUtilities
    {
        public void UnzipAndDeleteZipFile(string installLocation, Session session, string zipFileName, string zipLocation, bool isFileToBeDeleted = true)
        {
            session.Log("Unziping file " + zipFileName + " from " + zipLocation + " to " + installLocation);
            using (ZipArchive archive = ZipFile.OpenRead(zipLocation))
            {
                // Passing zipFileName makes the extension write "<zipFileName>.txt" into
                // installLocation, listing every extracted path.
                archive.ExtractToDirectory(installLocation, true, zipFileName);
            }

            // The zip is deleted only after extraction finishes; an exception during extraction
            // leaves it in place.
            if (isFileToBeDeleted)
            {
                session.Log("Deleting " + zipFileName);
                if (File.Exists(zipLocation))
                {
                    File.Delete(zipLocation);
                }
            }
        }

        /// <summary>
        /// Returns false only for InvalidDataException. Other exceptions, such as a missing file,
        /// are not caught and propagate to the caller.
        /// </summary>
        public static bool IsZipValid(string zipLocation)
        {
            try
            {      
                using (ZipArchive archive = ZipFile.OpenRead(zipLocation))
                {
                    var entries = archive.Entries;
                    return true;
                }
            }
            catch (InvalidDataException)
            {
                return false;
            }
        }
    }
}
