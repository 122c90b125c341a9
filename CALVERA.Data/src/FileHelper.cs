/*
 * Removes every character that is invalid in a file name or a path on the current platform.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
namespace CALVERA.Data
{
    internal class FileHelper
    {
        internal static string RemoveIllegalPathAndFileCharacters(string pathOrFileStringToBeCleaned)
        {
            string global = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());

            // Both sets are escaped into one regex character class, so on Windows "a:b?.txt"
            // becomes "ab.txt".
            Regex removeInvalidChars = new Regex(string.Format("[{0}]", Regex.Escape(global)));
            return removeInvalidChars.Replace(pathOrFileStringToBeCleaned, "");
        }
    }
}
