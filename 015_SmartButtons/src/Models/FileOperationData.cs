/*
 * Carries the settings for one file operation: mode, path, variable name, source, overwrite and
 * conversion flags. IsValid requires only a non-empty FilePath.
 */
namespace SmartButtons.Models
{
    public class FileOperationData
    {

        public FileOperationMode Mode { get; set; }

        public string FilePath { get; set; }

        public string VarName { get; set; }

        public string Source { get; set; }

        public bool Overwrite { get; set; }

        public bool StringToCollection { get; set; }

        public bool CollectionToString { get; set; }

        public bool IsValid() => !string.IsNullOrEmpty(FilePath);
    }
}
