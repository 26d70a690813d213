using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Fenvato.Smartpoint.WiX.CustomActions
{
    /// <summary>
    /// Overwriting zip extraction that checks each entry's resolved path against the destination
    /// folder. It can also write a text listing of the folders it created and every entry path it
    /// handled.
    /// </summary>
    public static class ZipArchiveExtensions
    {
        public static void ExtractToDirectory(this ZipArchive archive, string destinationDirectoryName, bool overwrite, string fileName)
        {
            // Without overwrite, the call goes to the framework's one-argument ExtractToDirectory,
            // and no listing file is written.
            if (!overwrite)
            {
                archive.ExtractToDirectory(destinationDirectoryName);
                return;
            }

            var sb = new StringBuilder();

            // The trailing separator keeps the prefix check exact: "C:\out\" does not match
            // "C:\out2\a.txt", while "C:\out" would.
            string destinationRoot = Path.GetFullPath(string.IsNullOrEmpty(destinationDirectoryName) ? "." : destinationDirectoryName);
            if (!destinationRoot.EndsWith(Path.DirectorySeparatorChar.ToString()) && !destinationRoot.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                destinationRoot += Path.DirectorySeparatorChar;
            }

            foreach (ZipArchiveEntry file in archive.Entries)
            {
                string completeFileName = Path.Combine(destinationDirectoryName, file.FullName);

                // An entry such as "..\x.txt" resolves outside the destination and throws. Entries
                // extracted before it stay on disk, and no listing is written.
                if (!Path.GetFullPath(completeFileName).StartsWith(destinationRoot, StringComparison.OrdinalIgnoreCase))
                {
                    throw new IOException("Extracting Zip entry would have resulted in a file outside the specified destination directory.");
                }

                string directory = Path.GetDirectoryName(completeFileName);

                // Only folders that did not exist yet are created and recorded in the listing.
                if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                {
                    sb.AppendLine(directory); 
                    Directory.CreateDirectory(directory);
                }

                // Directory entries produce only the folder above; files are extracted with
                // overwrite on.
                if (!file.IsSubdirectory())
                {
                    file.ExtractToFile(completeFileName, true);                    
                }

                sb.AppendLine(completeFileName);
            }

            // The listing is named after fileName plus ".txt"; for example, "app.zip" becomes
            // "app.zip.txt" in the destination folder.
            if(!string.IsNullOrEmpty(fileName))
                File.WriteAllText(destinationDirectoryName + @"/" + fileName + ".txt", sb.ToString());
        }

        /// <summary>
        /// An entry counts as a directory only when its Name is empty and its FullName ends with
        /// "/". A null entry returns false.
        /// </summary>
        public static bool IsSubdirectory(this ZipArchiveEntry entry)
        {
            if (entry == null)
            {
                return false;
            }

            var isDir = false;

            if (entry.Name == string.Empty && entry.FullName.EndsWith(@"/"))
            {
                isDir = true;                
            }

            return isDir;
        }
    }
}
