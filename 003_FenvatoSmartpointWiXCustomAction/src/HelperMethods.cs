using System.IO;

namespace Fenvato.Smartpoint.WiX.CustomActions
{
    /// <summary>
    /// File steps that leave things as they are when there is nothing to do.
    /// </summary>
    public static class HelperMethods
    {
        /// <summary>
        /// Moves the file over any file already at the destination; a missing source moves nothing.
        /// </summary>
        public static void MoveFile(string source, string destination)
        {
            if (File.Exists(source))
            {
                DeleteFile(destination);
                File.Move(source, destination);
            }
        }

        public static void DeleteFile(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}
