/*
 * Rewrites the AutoFocus client configuration file, but only when the file is absent or its first
 * line still carries the overwrite marker; otherwise it returns without writing. The file is
 * truncated and refilled with the marker, explanatory comment lines and key=value settings for the
 * focus server type, port and current executable path.
 */
using System;
using System.IO;

namespace TalviRen
{
    /// <summary>
    /// Writes the configuration file used by clients of the AutoFocus library.
    /// </summary>
    public class AutoFocusConfigHelper
    {
        public static void UpdateAutoFocusConfig(string focusServerType, int serverPort, string focusServerExe)
        {
            // Only overwrite the file if it still carries the overwrite marker
            if (File.Exists(Paths.AutoFocusClientConfigFile))
            {
                var existingLines = File.ReadAllLines(Paths.AutoFocusClientConfigFile);
                // Contains checks the whole first line, so "# OK_TO_OVERWRITE" qualifies; an empty
                // file, or one whose first line lacks the marker, is left untouched.
                if (existingLines.Length == 0 || !existingLines[0].Contains("OK_TO_OVERWRITE"))
                {
                    return;
                }
            }

            // File.Create below needs the parent directory to exist.
            PathUtil.EnsureDirectoryExistsForFile(Paths.AutoFocusClientConfigFile);

            // File.Create truncates any existing file, so the whole content is rebuilt each time.
            using (var stream = File.Create(Paths.AutoFocusClientConfigFile))
            {
                var writer = new StreamWriter(stream);
                // The marker is written first so the next call recognises the file as overwritable
                // again.
                writer.WriteLine("# OK_TO_OVERWRITE");
                writer.WriteLine("#");
                writer.WriteLine("# This file contains settings for the AutoFocus library used by various");
                writer.WriteLine("# versions of ZenbeTro Interface. By default, this file gets overwritten");
                writer.WriteLine("# each time PWI2 (versions 2.2.0.8 or higher) or PWI3 (versions 3.3.1 or ");
                writer.WriteLine("# higher) are started. This way, a client of the AutoFocus library will");
                writer.WriteLine("# talk to whichever version of PWI was launched most recently. If you wish");
                writer.WriteLine("# to prevent this behavior or customize the AutoFocus configuration, delete");
                writer.WriteLine("# the line OK_TO_OVERWRITE at the start of this file.");
                writer.WriteLine("");
                writer.WriteLine("FocusServerType=" + focusServerType);
                writer.WriteLine("ServerPort=" + serverPort);
                writer.WriteLine("FocusServerExe=" + Paths.CurrentExecutableFilePath);
                // Closing the writer flushes its buffered text to the stream before the using
                // block disposes it.
                writer.Close();
            }
        }
    }
}
