/*
 * Writes each line through a RollingFileWriter with a local-time prefix, but consults a
 * caller-supplied predicate on every Write: when it returns false the open file is closed and the
 * line discarded, and the next enabled Write reopens the file and marks a new session. Errors,
 * including any from the predicate, go to Trace and do not reach the caller.
 */
using System;
using System.Diagnostics;

namespace TalviRen
{
    /// <summary>
    /// Writes timestamped lines to a rolling log file, opening the file lazily and closing it
    /// whenever logging is disabled.
    /// </summary>
    public class SimpleLogger
    {
        private RollingFileWriter _logFile;
        private string _filePath;
        /// <summary>
        /// Always enabled until SetLogEnabledChecker replaces it.
        /// </summary>
        private Func<bool> _logEnabledChecker = () => true;

        public SimpleLogger(string filePath)
        {
            _filePath = filePath;
        }

        public void SetLogEnabledChecker(Func<bool> checker)
        {
            _logEnabledChecker = checker;
        }

        public void Write(string line, params object[] args)
        {
            try
            {
                var timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
                timestamp += " LT: ";

                // Checked per call, so toggling logging takes effect on the next Write.
                if (!_logEnabledChecker())
                {
                    if (_logFile != null)
                    {
                        _logFile.Close();
                        _logFile = null;
                    }
                    return;
                }

                if (_logFile == null)
                {
                    _logFile = new RollingFileWriter(_filePath);
                    // 50,000,000 bytes per file, with up to 5 archives before the oldest is
                    // deleted.
                    _logFile.MaxFileSizeBytes = 50000000;
                    _logFile.MaxNumArchivedFiles = 5;
                    _logFile.WriteLine(timestamp + "STARTING NEW LOG SESSION");
                }

                // The timestamped line is used as a format string for args, so literal braces in
                // it must be doubled.
                _logFile.WriteLine(timestamp + line, args);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("LogComm error: " + ex.Message);
            }
        }
    }
}
