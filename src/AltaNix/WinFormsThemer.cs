/*
 * Applies a dark colour theme to a control tree. ApplyTheme tests the control against each type
 * through Theme<T>, sets that type's colours, then recurses into the child controls. Menu items
 * are themed through ApplyThemeToMenu, because ToolStrip items are not child controls.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TalviRen.UserControls;

namespace AltaNix
{
	public class WinFormsThemer
	{
		public static void ApplyTheme(Control c)
		{
			bool applyThemeToChildren = true;
			Theme<Form>(c, form =>
			{
				form.BackColor = Color.FromArgb(64, 64, 64);
				form.ForeColor = Color.White;
			});
			Theme<MenuStrip>(c, menu =>
			{
				menu.BackColor = Color.LightGray;
				foreach (ToolStripMenuItem item in menu.Items.OfType<ToolStripMenuItem>())
				{
					ApplyThemeToMenu(item);
				}
			});
			Theme<GroupBox>(c, group =>
			{
				group.ForeColor = Color.White;
			});
			Theme<Button>(c, button =>
			{
				button.BackColor = Color.Maroon;
				button.ForeColor = Color.White;
			});
			Theme<RadioButton>(c, radio =>
			{
				radio.ForeColor = Color.White;
				radio.FlatStyle = FlatStyle.Flat;
			});
			Theme<Label>(c, label =>
			{
				label.ForeColor = Color.White;
			});
			Theme<TextBox>(c, textBox =>
			{
				textBox.ForeColor = Color.White;
				textBox.BackColor = Color.FromArgb(64, 0, 0);
			});
			Theme<ListView>(c, listView =>
            {
				listView.ForeColor = Color.White;
				listView.BackColor = Color.FromArgb(64, 0, 0);
            });
			// LinkLabel derives from Label, so a link label first gets the white label fore colour
			// above and then this link colour.
			Theme<LinkLabel>(c, linkLabel =>
            {
				linkLabel.LinkColor = Color.LightBlue;
            });
			Theme<ProgressBar>(c, progressBar =>
            {
                // Can't set colours.
            });
            Theme<ucDirectionButtons>(c, buttons =>
            {
                buttons.ButtonBackColor1 = Color.Maroon;
                buttons.ButtonBackColor2 = Color.FromArgb(128, 64, 64);
                buttons.ButtonBackColorStop = Color.Black;
                // The direction buttons take only their own colour properties, and clearing the
                // flag leaves their inner controls unthemed.
                applyThemeToChildren = false;
            });

			if (applyThemeToChildren)
			{
				foreach (Control child in c.Controls)
				{
					ApplyTheme(child);
				}
			}
		}

		public static void ApplyThemeToMenu(ToolStripMenuItem menuItem)
		{
			menuItem.ForeColor = Color.Black;
			if (menuItem.HasDropDownItems)
			{
				// OfType skips separators and other non-menu entries, so the loop's cast cannot
				// fail on them.
				foreach (ToolStripMenuItem item in menuItem.DropDownItems.OfType<ToolStripMenuItem>())
				{
					ApplyThemeToMenu(item);
				}
			}
		}

		static void Theme<T>(Control control, Action<T> action) where T : Control
		{
			// Subclasses match too, so one control can receive more than one action.
			if (control is T)
				action((control as T));
		}
	}
}
