using System;
using System.IO;

namespace TalviRen
{
    // Utility class for working with and constructing file system paths
    public class PathUtil
    {
        // Combines two paths into one. The latter path can be either relative or absolute.
        public static string CombinePaths(string first, params string[] others)
        {
            string rval = first;
            foreach (var p in others)
            {
                // An absolute later path makes Path.Combine discard everything combined before it.
                rval = Path.Combine(rval, p);
            }
            return rval;
        }

        // Create a valid filename, given an unrestricted name
        public static string CreateValidFilename(string unrestrictedName, string placeholder)
        {
            string rval = unrestrictedName;
            foreach (var c in Path.GetInvalidFileNameChars())
            {
                // Each invalid character is replaced, so a multi-character placeholder lengthens
                // the name. A null placeholder removes the characters instead.
                rval = rval.Replace(c.ToString(), placeholder);
            }
            return rval;
        }

        // If the given directory doesn't exist, make it and all of its parents
        public static void EnsureDirectoryExists(string dirPath)
        {
            if (!Directory.Exists(dirPath))
            {
                // CreateDirectory creates any missing parents as well.
                Directory.CreateDirectory(dirPath);
            }
        }

        // If a file won't work unless its directory exists, this is a wrapper for just that case
        public static void EnsureDirectoryExistsForFile(string filePath)
        {
            // The full path is taken first, so a bare file name gives the current directory.
            var dirPath = Path.GetDirectoryName(Path.GetFullPath(filePath));
            EnsureDirectoryExists(dirPath);
        }
    }
}
