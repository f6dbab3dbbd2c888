using System;
using System.Text;

namespace TalviRen
{
    /// <summary>
    /// String helpers used for formatting and slicing throughout the library.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Formats the string, allowing it to be used as the "this" parameter for method-chaining.
        /// For example:
        /// if(x) { writer.Write("Blah {0}...".Fmt(123)); }
        /// instead of
        /// if(x) { writer.Write(String.Format("Blah {0}...", 123)); }
        /// </summary>
        public static string Fmt(this string str, params object[] args)
        {
            return string.Format(str, args);
        }

        /// <summary>
        /// Formats the string using a caller-specified IFormatProvider.
        /// </summary>
        public static string Fmt(this string str, IFormatProvider formatProvider, params object[] args)
        {
            return string.Format(formatProvider, str, args);
        }

        /// <summary>
        /// Formats the string using the invariant culture.
        /// </summary>
        public static string FormatInvariant(this string str, params object[] args)
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, str, args);
        }

        /// <summary>
        /// Repeats a string <paramref name="repeatCount"/> times.
        /// </summary>
        public static string Repeat(this string str, int repeatCount)
        {
            // A repeatCount of zero or less skips the loop and returns an empty string.
            var sb = new StringBuilder();
            for (int i = 0; i < repeatCount; i++)
            {
                sb.Append(str);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns the substring of the string between the given positions.
        /// Call with single negative integer n to get last n characters
        /// from the string.
        /// Positions are clamped in the range [0, Length].
        /// </summary>
        public static string Slice(this string str, int startIndex, int endIndex)
        {
            if (startIndex < 0)
            {
                // Negative positions count from the end, e.g. Slice(-3) on "abcdef" gives start 3
                // and returns "def".
                startIndex = str.Length + startIndex;
            }
            if (endIndex < 0)
            {
                endIndex = str.Length + endIndex;
            }
            if (startIndex < 0)
            {
                startIndex = 0;
            }
            if (endIndex < 0)
            {
                endIndex = 0;
            }
            if (startIndex > str.Length)
            {
                startIndex = str.Length;
            }
            if (endIndex > str.Length)
            {
                endIndex = str.Length;
            }
            // A start past the end collapses the range to empty instead of throwing, e.g. Slice(4,
            // 2) on "abcdef" returns "".
            if (endIndex < startIndex)
            {
                endIndex = startIndex;
            }
            return str.Substring(startIndex, endIndex - startIndex);
        }

        /// <summary>
        /// Returns the substring from the given starting position to the end of the string.
        /// Call with single negative integer n to get last n characters from the string.
        /// Starting position is clamped in the range [0, Length].
        /// </summary>
        public static string Slice(this string str, int startIndex)
        {
            return str.Slice(startIndex, str.Length);
        }

    }
}
