using System;
using System.Windows.Forms;
using TalviRen.Config;

namespace AltaNix
{
	/// <summary>
	/// Watch a Form and save its new location to the config file whenever it is moved.
	/// </summary>
	public class LocationSaver
	{
		ConfigurationBase _config;
		string _configEntryName;
		string _configEntryX;
		string _configEntryY;

		/// <param name="configEntryName">Name to use in the configuration file - actual names will be _Name_X and _Name_Y for coordinates</param>
		public LocationSaver(Form form, ConfigurationBase config, string configEntryName)
		{
			_config = config;
			_configEntryName = configEntryName;
			// Entries are stored as the given name plus "_X" and "_Y", so two savers sharing a
			// name overwrite each other.
			_configEntryX = _configEntryName + "_X";
			_configEntryY = _configEntryName + "_Y";

			// prepopulate
			var x = config.Get(_configEntryX, int.MinValue);
			var y = config.Get(_configEntryY, int.MinValue);

			// int.MinValue marks a missing entry; position is applied only when both coordinates
			// were stored.
			if (x != int.MinValue && y != int.MinValue)
			{
				// If panel is off screen, set a null start position, which will let windows figure it out.
				if (GuiUtil.IsOnScreen(x, y))
				{
					form.StartPosition = FormStartPosition.Manual;
					form.Location = new System.Drawing.Point(x, y);
				}
				else 
					form.StartPosition = FormStartPosition.WindowsDefaultLocation;
			}

			// ResizeEnd also fires when a move ends, which is when the location is saved; a
			// position reached without a drag is not stored.
			form.ResizeEnd += Form_ResizeEnd;
		}

		private void Form_ResizeEnd(object sender, EventArgs e)
		{
			var form = (Form)sender;
			_config.Set(_configEntryX, form.Location.X);
			_config.Set(_configEntryY, form.Location.Y);
			// A failed save is swallowed so moving a window can never throw; the position then
			// stays in memory only.
			try
			{
				_config.Save();
			}
			catch
			{
				// ignored
			}
		}
	}
}
