using System;
using System.Linq;
using System.Windows.Forms;

namespace AltaNix
{
	public class GuiUtil
	{
		/// <summary>
		/// Check whether a coordinate should be on screen
		/// </summary>
		public static bool IsOnScreen(int x, int y)
		{
			// Only the top-left point is tested, and against working areas, so a point under a
			// taskbar or on a removed monitor counts as off screen.
			foreach (Screen screen in Screen.AllScreens)
			{
				if (screen.WorkingArea.Contains(x, y))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Allow Edit to support Ctrl+A/Select All.
		/// From https://www.codeproject.com/Tips/1220504/How-to-select-all-text-in-a-TextBox-or-MaskedTextB
		/// </summary>
		public static void TextboxCtrlASelectAll(TextBox textBox)
		{
			textBox.KeyDown += (sender, e) =>
			{
				// Any key other than Ctrl+A passes through untouched. Ctrl+A is marked handled, so the
				// box's own key handling cannot undo the selection, and no beep sounds. Select(0, length)
				// rather than SelectAll, which under Mono selects nothing when the caret is at the end
				// of appended text.
				if (e.Control && e.KeyCode == Keys.A)
				{
					if (sender != null)
						((TextBox)sender).Select(0, ((TextBox)sender).TextLength);
					e.SuppressKeyPress = true;
				}
			};
		}

	}
}
