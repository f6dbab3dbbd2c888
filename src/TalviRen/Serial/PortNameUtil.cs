using System;
using System.Text.RegularExpressions;

namespace TalviRen.Serial
{
    public class PortNameUtil
    {
        /// <summary>
        /// Removes any run of non-ASCII characters at the end, so "COM3µ" becomes "COM3".
        /// Characters earlier in the name are kept.
        /// </summary>
        public static string StripGarbageFromEndOfPortName(string portName)
        {
            // The only problem of note is a Windows garbage character - the "mu" sign at U+00B5
            return Regex.Replace(portName, @"[^\u0000-\u007F]*$", string.Empty);
        }

        /// <summary>
        /// Rewrites the array in place, so callers see the cleaned names without a copy.
        /// </summary>
        public static void StripGarbageFromEndOfPortNames(string[] portNames)
        {
            for(int i = 0 ; i < portNames.Length ; i++)
            {
                portNames[i] = StripGarbageFromEndOfPortName(portNames[i]);
            }
        }
    }
}
