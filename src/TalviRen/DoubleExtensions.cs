/*
 * Adds extension methods that turn a double into text by passing it, with or without a format
 * string, to StringUtil.FormatDoubleStrict.
 */
namespace TalviRen
{
    /// <summary>
    /// Provides culture-invariant double-to-string conversions.
    /// </summary>
    public static class DoubleExtensions
    {
        public static string ToStringInvariant(this double value)
        {
            return StringUtil.FormatDoubleStrict(value);
        }

        public static string ToStringInvariant(this double value, string format)
        {
            return StringUtil.FormatDoubleStrict(value, format);
        }
    }
}
