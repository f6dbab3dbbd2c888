using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace TalviRen.Config
{
    /// <summary>
    /// Persistent key/value settings, kept as "key=value" lines in the settings file named when
    /// the store is made; an existing file is read back then.
    /// </summary>
    public class ConfigurationBase
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public ConfigurationBase(string filePath)
        {
            FilePath = filePath;
            if (File.Exists(filePath))
            {
                foreach (var line in File.ReadAllLines(filePath))
                {
                    int separator = line.IndexOf('=');
                    if (separator > 0)
                    {
                        _values[line.Substring(0, separator)] = line.Substring(separator + 1);
                    }
                }
            }
        }

        public string FilePath { get; private set; }

        /// <summary>
        /// The stored value, or defaultValue when the key is absent or not a number.
        /// </summary>
        public virtual int Get(string key, int defaultValue)
        {
            string text;
            int value;
            if (_values.TryGetValue(key, out text) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return defaultValue;
        }

        public virtual void Set(string key, int value)
        {
            _values[key] = value.ToString(CultureInfo.InvariantCulture);
        }

        public virtual void Save()
        {
            PathUtil.EnsureDirectoryExistsForFile(FilePath);
            var lines = new List<string>();
            foreach (var pair in _values)
            {
                lines.Add(pair.Key + "=" + pair.Value);
            }
            File.WriteAllLines(FilePath, lines);
        }
    }
}
