using System;
using System.IO;
using System.Reflection;

namespace TalviRen
{
    /// <summary>
    /// Well-known file-system locations.
    /// </summary>
    public static class Paths
    {
        /// <summary>
        /// The user's Documents folder.
        /// </summary>
        public static string MyDocs
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.Personal); }
        }

        /// <summary>
        /// Per-user application home, holding logs and catalogs.
        /// </summary>
        public static string ZenbeTroHomeDir
        {
            get { return PathUtil.CombinePaths(MyDocs, "ZenbeTro"); }
        }

        /// <summary>
        /// Config file read by clients of the AutoFocus library; its folder may not exist yet.
        /// </summary>
        public static string AutoFocusClientConfigFile
        {
            get { return PathUtil.CombinePaths(ZenbeTroHomeDir, "Settings", "AutoFocusClient.txt"); }
        }

        public static string CurrentExecutableFilePath
        {
            get
            {
                var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                return Path.GetFullPath(assembly.Location);
            }
        }
    }
}
