using System;
using System.Globalization;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;
using System.IO;

namespace TalviRen {
	// Utility routines for handling special serial port data string formatting.
	//
	public class StringUtil
	{
		public const string DegreeSymbol = "°";

		// Parses a string that may contain an undelimited decimal number such as "-46.5"
		// using CultureInfo.InvariantCulture, so that the current thread's CurrentCulture
		// grouping or decimal separator settings cannot cause parsing errors.
		//
		// Returns a double parsed from str, or throws a FormatException if the str does not
		// parse correctly or is outside the range of the double data type.
		//
		// Reference: http://stackoverflow.com/questions/5002015/converting-string-to-double-properly-and-securely-in-c-sharp
		public static double ParseDoubleStrict(string str) {
			return double.Parse(str, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		// Formats a double string without any thousands separators, and also
		// always uses "." (decimal) as the decimal separator. This is suitable
		// for other data processing routines.
		public static string FormatDoubleStrict(double value) {
			return value.ToString(CultureInfo.InvariantCulture);
		}

		public static string FormatDoubleStrict(double value, string format) {
			return value.ToString(format, CultureInfo.InvariantCulture);
		}

		public static string ArrayToString<T>(T[] arr)
		{
			// Avoids the awkwardness of using string.Join with an array parameter,
			// which would be necessary if we declared ArrayToString as <T>[] instead.
			string[] strArr = new string[arr.Length];
			for (var i = 0; i < arr.Length; i++) {
				strArr[i] = arr[i].ToString();
			}

			return "[" + string.Join(", ", strArr) + "]";
		}

		public static string ToHexString(byte[] bytes)
		{
			return ToHexString(bytes, bytes.Length);
		}	

		public static string ToHexString(byte[] bytes, int length)
		{
			return ToHexString(bytes, 0, length);
		}

		public static string ToHexString(byte[] bytes, int offset, int length)
		{
			// Clamps the count to the bytes left after offset, so an oversized length is safe; a
			// negative result gives an empty string.
			length = Math.Min(length, bytes.Length - offset);
			var sb = new StringBuilder();

			for (var i = offset; i < offset + length; i++)
			{
				sb.AppendFormat("{0:X2} ", bytes[i]);
			}

			// Every byte is followed by a space, so the trailing one is trimmed: {0x7E, 0x2A}
			// gives "7E 2A".
			return sb.ToString().TrimEnd();
		}

		public static string ToHexString(List<byte> bytes)
		{
			return ToHexString(bytes.ToArray());
		}

		public static byte[] HexStringToBytes(string hexString)
		{
			// hexString must be of the form "7E 2A 0A" not "0x7E, 0x2A, 0x0A" 
			var bytesList = new List<byte>();

			// The input is trimmed first so leading or trailing whitespace yields no empty token;
			// an empty input still gives one empty token and so a FormatException.
			string[] byteStrings = Regex.Split(hexString.Trim(), @"[ \t\r\n]+");
			foreach (string byteString in byteStrings) {
				try {
					var byteValue = System.Convert.ToByte(byteString, 16);
					bytesList.Add(byteValue);
				}
				catch (Exception e) {
					throw new FormatException("Bad hex string format", e);
				}
			}

			return bytesList.ToArray();
		}

		// Turns a given byte array into a printable string of bytes. Non-printable ASCII characters are escaped.
		// For example, STX followed by "TE" would be turned into "\x02TE" and a backslash "\" would
		// be turned into "\\"
		public static string ToPythonicEscapedString(string str) {
			return ToPythonicEscapedString(str.ToCharArray());
		}

		public static string ToPythonicEscapedString(char[] chars) {
			return ToPythonicEscapedString(chars, false);
		}

		public static string ToPythonicEscapedString(byte[] bytes) {
			return ToPythonicEscapedString(bytes, false);
		}

		// If applyLineBreaks = true then \r will be dropped and \n will be replaced by Environment.NewLine
		public static string ToPythonicEscapedString(byte[] bytes, bool applyLineBreaks) {
			// ASCII decoding turns bytes above 0x7F into '?', so such bytes come out as "?" rather
			// than \xNN.
			return ToPythonicEscapedString(Encoding.ASCII.GetString(bytes).ToCharArray(), applyLineBreaks);
		}

		public static string ToPythonicEscapedString(char[] chars, bool applyLineBreaks) {
			var hexBytes = new StringBuilder();

			// Printable characters of 0x20 - 0x7E will be output unchanged unless it is a strict ASCII escape
			// such as "\n", otherwise they will be expressed as a hex escape. All others also get converted
			// into \xNN hex values.
			foreach (var ch in chars) {
				var ix = (int)ch;

				// Line-break handling is checked before the escapes so \r is dropped and \n
				// becomes a real newline instead of escaped text.
				if (applyLineBreaks && ix == '\r') {
					continue;
				}

				if (applyLineBreaks && ix == '\n') {
					hexBytes.Append(Environment.NewLine);
				}
				else if (ix == '\\') {
					// Backslash
					hexBytes.AppendFormat(@"\\");
				}
				else if (ix == '\r') {
					hexBytes.AppendFormat(@"\r");
				}
				else if (ix == '\n') {
					hexBytes.AppendFormat(@"\n");
				}
				else if (ix == '\t') {
					hexBytes.AppendFormat(@"\t");
				}
				else if (ix > 255) {
					// UTF-16 BE for non-ASCII extended Unicode, eg, 'µ', so no \xNN
					hexBytes.AppendFormat("\\u{0:X4}", ix);
				}
				else if (ix < 0x20 || ix > 0x7e) {
					// Convert all control characters and ASCII > 126 to \xHH hex format
					hexBytes.AppendFormat(@"\x{0:X2}", ix);
				}
				else {
					hexBytes.Append(ch);
				}
			}

			return hexBytes.ToString();
		}

		// Turns a string that may contain pythonic escape characters
		// into a binary array of bytes. For example, "\x02TE\\,\n".
		// Acceptable escape strings are \x02, \\, \r, \n and \t.
		// Any other use of "\" causes a backslash to be included
		// followed by the next character. This method is the inverse of the
		// ToPythonicEscapedString method above.
		public static byte[] PythonicEscapedStringToBytes(string input) {
			var bytes = new List<byte>();

			var ix = 0;

			while (ix < input.Length) {
				var ch = input[ix];
				ix++;

				if (ch == '\\') {
					// Already got an escape character. Determine what the next character is.
					// Can remain the same or be changed to something else based on command.
					if (ix >= input.Length) {
						throw new ArgumentException(@"Premature end of string following escape character '\'");
					}

					var cmd = input[ix];
					ix++;

					if (cmd == '\\') {
						// Backslash
						bytes.Add(Convert.ToByte('\\'));
					}
					else if (cmd == 'r') {
						// Carriage return
						bytes.Add(Convert.ToByte('\r'));
					}
					else if (cmd == 'n') {
						// Newline
						bytes.Add(Convert.ToByte('\n'));
					}
					else if (cmd == 't') {
						// Tab
						bytes.Add(Convert.ToByte('\t'));
					}
					else if (cmd == 'x') {
						// Hex value expected
						if (ix >= input.Length - 1) {
							throw new ArgumentException(@"Premature end of string in '\x' hex sequence");
						}

						var hexStr = "";
						hexStr += input[ix].ToString();
						ix++;
						hexStr += input[ix].ToString();
						ix++;

						byte hexVal;
						try {
							hexVal = Convert.ToByte(hexStr, 16);
						}
						catch (Exception e) {
							throw new ArgumentException("Bad hex escape sequence '{0}': {1}".Fmt(hexStr, e.Message));
						}

						bytes.Add(hexVal);
					}
					else {
						// Ignore
						bytes.Add(Convert.ToByte('\\'));
						// An unknown escape keeps both characters, so "\q" becomes the bytes for
						// '\' and 'q'. Convert.ToByte throws for chars above 255.
						bytes.Add(Convert.ToByte(cmd));
					}
				}
				else {
					// Non-ASCII characters become '?' under ASCII encoding.
					bytes.AddRange(Encoding.ASCII.GetBytes(ch.ToString()));
				}
			}

			return bytes.ToArray();
		}

		public static string DictionaryToPythonicString<T1, T2>(Dictionary<T1, T2> d)
		{
			var pairs = new string[d.Count];
			var i = 0;
			foreach (var kvp in d) {
				pairs[i] = kvp.Key.ToString() + ": " + kvp.Value.ToString();
				i++;
			}

			return "{" + string.Join(", ", pairs) + "}";
		}

		public static string ToBinaryString(int value, int paddingWidth, int digitGrouping)
		{
			// Negative values give their 32-bit two's complement; padding never truncates a longer
			// string.
			var bitString = System.Convert.ToString(value, 2).PadLeft(paddingWidth, '0');

			var newStr = "";
			if (digitGrouping > 0) {
				// Groups are cut from the right, so the short group is on the left: 5 with width 6
				// and grouping 4 gives "00 0101 " with a trailing space.
				for (var i = 0; i < bitString.Length; i += digitGrouping)
				{
					digitGrouping = Math.Min(digitGrouping, bitString.Length - i);
					newStr = bitString.Substring(bitString.Length - i - digitGrouping, digitGrouping) + " " + newStr;
				}

				return newStr;
			}
			else {
				return bitString;
			}
		}
			
		// Reference: https://stackoverflow.com/questions/146134/how-to-remove-illegal-characters-from-path-and-filenames
		public static string ToSafeFilenameString(string filename, string defaultReplacementStr) {
			foreach (char c in System.IO.Path.GetInvalidFileNameChars()) {
				filename = filename.Replace(c.ToString(), defaultReplacementStr);
			}

			return filename;
		}

		// Adapted from http://stackoverflow.com/questions/3004698/how-can-i-sort-a-string-that-has-numbers-in-c-sharp
		public static int NaturalNumericCompare(string s1, string s2)
		{
			int maxNumberLength = 0;

			// Finds the longest digit run in both strings, so each number can be left-padded to
			// that width and compared as text: "a9" and "a10" become "a09" and "a10".
			foreach (var match in Regex.Matches(s1 + "," + s2, @"\d+")) {
				maxNumberLength = Math.Max(maxNumberLength, ((Match)match).Value.Length);
			}

			s1 = Regex.Replace(s1, @"\d+", m => m.Value.PadLeft(maxNumberLength, '0')); 
			s2 = Regex.Replace(s2, @"\d+", m => m.Value.PadLeft(maxNumberLength, '0'));
			// Culture-sensitive comparison under the current culture.
			return string.Compare(s1, s2);
		}

		public static string Pluralize(double value, string singularResult, string pluralResult)
		{
			if (value == 1 || value == -1)
				return singularResult;
			else
				return pluralResult;
		}

		// Reference: http://stackoverflow.com/questions/19877432/convert-timespan-to-human-readable-string-duration-c-sharp
		public static string TimeSpanToFriendlyString(TimeSpan age, int decimalPlaces, double minUnitValue, double minThresholdSeconds)
		{
			string suffixStr = "ago";
			// Negative spans count as future times; the magnitude is used from here on.
			if (age < TimeSpan.Zero) {
				age = age.Negate();
				suffixStr = "from now";
			}

			if (age.TotalSeconds < minThresholdSeconds) {
				return "";
			}

			var totalDaysValue = Math.Round(age.TotalDays, decimalPlaces);
			var totalDaysUnit = Pluralize(totalDaysValue, "day", "days");
	
			var totalHoursValue = Math.Round(age.TotalHours, decimalPlaces);
			var totalHoursUnit = Pluralize(totalHoursValue, "hour", "hours");

			var totalMinutesValue = Math.Round(age.TotalMinutes, decimalPlaces);
			var totalMinutesUnit = Pluralize(totalMinutesValue, "minute", "minutes");

			var totalSecondsValue = Math.Round(age.TotalSeconds, decimalPlaces);
			var totalSecondsUnit = Pluralize(totalSecondsValue, "second", "seconds");

			double maxValue = totalDaysValue;
			string maxUnit = totalDaysUnit;

			// Falls from days to hours, minutes and then seconds until a rounded value reaches
			// minUnitValue; seconds are used even if still below it. With minUnitValue 1, a
			// 90-minute span gives "1.5 hours ago" at one decimal place.
			if (maxValue < minUnitValue) {
				maxValue = totalHoursValue;
				maxUnit = totalHoursUnit;
			}

			if (maxValue < minUnitValue) {
				maxValue = totalMinutesValue;
				maxUnit = totalMinutesUnit;
			}
	
			if (maxValue < minUnitValue) {
				maxValue = totalSecondsValue;
				maxUnit = totalSecondsUnit;
			}

			return string.Format("{0} {1} {2}", maxValue, maxUnit, suffixStr);
		}
	}
}
