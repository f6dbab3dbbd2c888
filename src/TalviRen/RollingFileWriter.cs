using System;
using System.IO;

namespace TalviRen
{
    /// <summary>
    /// Writes to a rolling log file with a specified max size.
    /// When the file size exceeds the specified max size, splits the current log file
    /// into archived file(s) and begins a new log file.
    /// </summary>
    public class RollingFileWriter : IDisposable
    {
        /// <summary>
        /// Writes are flushed each time so the stream position reflects the file size for the
        /// roll-over check.
        /// </summary>
        StreamWriter _writer;
        private string _filePath;
        private object _locker = new object();

        public RollingFileWriter(string filePath)
        {
            var dirPath = Path.GetDirectoryName(filePath);
            if (!String.IsNullOrEmpty(dirPath) && !Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }

            // Appends to an existing file, so the size limit counts earlier content too.
            _writer = File.AppendText(filePath);
            _filePath = filePath;
            MaxFileSizeBytes = 10000000; // 10 MB
            MaxNumArchivedFiles = 9;
            // For "log.txt" archive 1 becomes "log_01.txt".
            ArchivedFilenameFormat = "{0}_{1:00}{2}"; // <base name>_01<extension>
        }

        public int MaxFileSizeBytes { get; set; }
        public int MaxNumArchivedFiles { get; set; }

        /// <summary>
        /// The format of the archived file name, where {0} is the base filename without extension,
        /// {1} is the archive number starting from 1, and {2} is the file extension with the dot.
        /// </summary>
        public string ArchivedFilenameFormat { get; set; }

        public string MakeFilename(string dirPath, string baseFilename, string extension, int archiveNumber)
        {
            var appendedFilename = String.Format(ArchivedFilenameFormat, baseFilename, archiveNumber, extension);
            return Path.Combine(dirPath, appendedFilename);
        }

        public void Write(string line, params string[] args)
        {
            lock (_locker)
            {
                // The format string is always passed through String.Format, so literal braces must
                // be doubled even with no args.
                var str = String.Format(line, args);
                _writer.Write(str);
                _writer.Flush();
                ShiftFileIfNeeded();
            }
        }
        public void WriteLine(string line, params object[] args)
        {
            lock (_locker)
            {
                _writer.WriteLine(String.Format(line, args));
                _writer.Flush();
                ShiftFileIfNeeded();
            }
        }

        public void Close()
        {
            Dispose();
        }

        private void ShiftFileIfNeeded()
        {
            lock (_locker)
            {
                // The check runs after the write, so a file can exceed the limit by up to one
                // line.
                if (_writer.BaseStream.Position >= MaxFileSizeBytes)
                {
                    ShiftFiles();
                }
            }
        }

        private void ShiftFiles()
        {
            var directory = Path.GetDirectoryName(_filePath);
            var baseFilename = Path.GetFileNameWithoutExtension(_filePath);
            var extension = Path.GetExtension(_filePath);

            // First delete the final log file if it exists
            var finalFilename = MakeFilename(directory, baseFilename, extension, MaxNumArchivedFiles);
            // The oldest archive is removed first so the shift below has space at the top.
            if (File.Exists(finalFilename))
            {
                File.Delete(finalFilename);
            }

            // Rename n.log to n+1.log
            for (int i = MaxNumArchivedFiles; i > 1; i--)
            {
                var filename = MakeFilename(directory, baseFilename, extension, i - 1);
                var newFilename = MakeFilename(directory, baseFilename, extension, i);
                if (File.Exists(filename))
                {
                    File.Move(filename, newFilename);
                }
            }

            // The writer must be closed before the live file can be moved.
            _writer.Close();

            // Rename the overflow log file
            if (MaxNumArchivedFiles > 0)
            {
                var filename1 = MakeFilename(directory, baseFilename, extension, 1);
                File.Move(_filePath, filename1);
            }

            // Create a new log file
            _writer = File.CreateText(_filePath);
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Get rid of managed resources
                if (_writer != null)
                {
                    _writer.Dispose();
                    _writer = null;
                }
            }
        }

        #endregion
    }
}
