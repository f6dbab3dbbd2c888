using System;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Reflection;

namespace AltaNix
{
	public class UpDownAdjust
	{
		/// <summary>
		/// Enable arrow keys on a text box to increment/decrement the selected number up / down.
		/// </summary>
		public static void EnableUpDownNumberAdjustment(
			TextBox tb,
			/// <summary>
			/// Called when the value is changed. Make sure no events get called that re-enter this method - use something
			/// like TalviRen.Gui.InvokeCtrl
			/// </summary>
			Action<Object, EventArgs> onValueChanged)
		{
			tb.KeyDown += (sender, e) =>
			{
				int dir; // number change direction
				if (e.KeyCode == Keys.Up)
					dir = 1;
				else if (e.KeyCode == Keys.Down)
					dir = -1;
				else // nothing to do
					return;

				// Figure out begin text to change, skipping leading whitespace.
				var pos = tb.SelectionStart;
				// Count of leading whitespace characters, used to turn the caret index into an
				// index into the trimmed text.
				var textToKeepOffset = tb.Text.Length - tb.Text.TrimStart().Length;
				pos -= textToKeepOffset;

				// 0 is before any text and after
				if (pos <= 0)
					return;

				// The regex requires the number at the start of the trimmed text; text before the
				// number is not handled.
				var textToChange = tb.Text.TrimStart();

				// Find floating point number at start
				// https://www.regular-expressions.info/floatingpoint.html as a starter
				// Rewrite to be a little simpler.
				var re = @"^([-+]?)([0-9]*)(\.?)([0-9]*)(.*)";
				var match = Regex.Match(textToChange, re);
				if (!match.Success)
					return;

				var sign = match.Groups[1].Value;
				var ipart = match.Groups[2].Value;
				var dot = match.Groups[3].Value;
				var fpart = match.Groups[4].Value;
				var afterFp = match.Groups[5].Value;

				// Guards against text like "-" or "." where the regex matches but no digits exist.
				if (ipart.Length == 0 && fpart.Length == 0)
					return; // no number.

				var num = sign + ipart + dot + fpart;

				double dnum;
				try
				{
					// Parses with the current culture, so a locale that uses a comma as decimal
					// separator may reject "1.5" and leave the key unhandled.
					dnum = double.Parse(num);
				}
				catch
				{
					return;
				}

				// Cursor is past the number
				if (pos > num.Length)
					return;

				// Find how much the last digit changes are
				var newNum = new StringBuilder(num);
				// The digit left of the caret sets the step: nudging it and diffing gives its
				// place value. Caret after "2" in "12.5" gives 13.5 - 12.5 = 1; after "5" gives
				// 0.1.
				var digitBeforeCaret = textToChange[pos - 1];
				if (digitBeforeCaret >= '0' && digitBeforeCaret <= '8')
					newNum[pos - 1] = (char)(digitBeforeCaret + 1); // increment
				else if (digitBeforeCaret == '9')
					newNum[pos - 1] = '8';
				else
					return; // bad text
				// A 9 is lowered to 8 instead, because raising it would carry; the absolute
				// difference gives the same place value.
				var dnum2 = double.Parse(newNum.ToString());

				// difference - at cursor position which is always num more elements than decimal point.
				var delta = Math.Abs(dnum2 - dnum);

				// Shift the number up / down
				var nextVal = dnum + dir * delta;

				// Convert back to text
				var nextValStr = nextVal.ToString("F" + fpart.Length) + afterFp;

				// replace selected text
				tb.Text = nextValStr;

				// Set selection to follow the number changes, since they can change length
				// i.e. 9 -> 10 or 1 -> 0 changes, and preserve regexp non-match stuff as well.
				// This also has the side effect of reselecting the cursor position (or probably more - important) when
				// the number goes off-screen and forces a scroll.
				pos += nextValStr.Length - textToChange.Length;
				// Keeps the caret the same distance from the end, so 9.5 -> 10.5 moves it right
				// one place and afterFp text keeps its position; a number that loses more digits
				// than the caret had before it (100 -> 0) leaves the caret at the start.
				tb.SelectionStart = Math.Max(pos, 0);
				// Marks the key handled only after a change, so other arrow-key behaviour still
				// runs when nothing was parsed.
				e.Handled = true;

				onValueChanged?.Invoke(tb, new EventArgs());
			};
		}

		public static void EnableUpDownNumberAdjustment(
			TextBox tb,
			/// <summary>
			/// Called when the value is changed. Make sure no events get called that re-enter this method - use something
			/// like TalviRen.Gui.InvokeCtrl
			/// </summary>
			Action onValueChanged)
		{
			EnableUpDownNumberAdjustment(tb, (sender, e) =>
			{
				onValueChanged?.Invoke();
			});
		}


		/// <summary>
		/// Enable arrow keys on a text box to increment/decrement the selected number up / down.
		/// </summary>
		public static void EnableUpDownNumberAdjustment(TextBox tb)
		{
			EnableUpDownNumberAdjustment(tb, (Action<object,EventArgs>)null);
		}

		/// <summary>
		/// Set interception keys on a numeric updown so that it catches the arrow keys, and implement textbox-based ones
		/// </summary>
		public static void EnableUpDownNumberAdjustment(NumericUpDown num)
		{
			var numTb = GetNumericUpDownTextBox(num);
			if (numTb != null)
			{
				// Stops the NumericUpDown from stepping on arrows itself, so only the digit-based
				// adjustment runs.
				num.InterceptArrowKeys = false;
				EnableUpDownNumberAdjustment(numTb, () =>
				{
					// Assigning Value to itself pushes the edited text through the control's own
					// validation and value events.
					num.Value = num.Value;
				});
			}
		}

		public static TextBox GetNumericUpDownTextBox(NumericUpDown num)
		{
			Type type = num.GetType();
			// Reads the private edit field by name through reflection; if no field of that name
			// exists, null is returned and nothing is enabled.
			FieldInfo[] fields = type.GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
			if (fields != null)
				foreach (FieldInfo field in fields)
					if (field.Name == "upDownEdit")
						return field.GetValue(num) as TextBox;
			return null;
		}

	}
}
