/*
 * Four file operation modes in alphabetical order; Append is the default 0.
 */
namespace SmartButtons.Models
{
    public enum FileOperationMode
    {
        Append, Exists, Read, Write
    }
}
