using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using TalviRen.Gui;
using AltaNix.Drawing;

namespace AltaNix.Controls
{
	/// <summary>
	/// Provides an image oriented compass rose.
	/// Better to save as an image and pick that, but this can be used to figure out the angles.
	/// </summary>
	public partial class ucImageOrientation : UserControl
	{
		private ImageOrientationDrawer _imageOrientationDrawer;

		public ucImageOrientation()
		{
			InitializeComponent();
			// Avoids flicker, since every property change and resize repaints the whole rose.
			DoubleBuffered = true;
			_imageOrientationDrawer = new ImageOrientationDrawer();
		}

		private double _northRotationCcwDegs = 0;

		/// <summary>
		/// North rotation counter-clockwise in degrees; 0 degrees = North arrow pointing up. Default 0.
		/// </summary>
		public double NorthRotationCcwDegs
		{
			get { return _northRotationCcwDegs; }
			set { _northRotationCcwDegs = value; Invalidate(); }
		}
		bool _eastIsCwFromNorth = false;

		/// <summary>
		/// If false, east is rotated CCW 90 degs from north; if true, CW 90 degs from north.
		/// </summary>
		public bool EastIsCwFromNorth
		{
			get { return _eastIsCwFromNorth; }
			set { _eastIsCwFromNorth = value; Invalidate(); }
		}

		private void UcImageOrientation_Paint(object sender, PaintEventArgs e)
		{
			// All settings are copied on each paint so the drawer always reflects the current
			// size, font and colours.
			_imageOrientationDrawer.Width = Width;
			_imageOrientationDrawer.Height = Height;
			_imageOrientationDrawer.Top = 0;
			_imageOrientationDrawer.Left = 0;
			_imageOrientationDrawer.BackColor = BackColor;
			_imageOrientationDrawer.Font = Font;
			_imageOrientationDrawer.EastIsCwFromNorth = EastIsCwFromNorth;
			_imageOrientationDrawer.NorthRotationCcwDegs = NorthRotationCcwDegs;
			_imageOrientationDrawer.Draw(e.Graphics);
		}

		private void UcImageOrientation_SizeChanged(object sender, EventArgs e)
		{
			// Needed because the rose scales with size and WinForms does not repaint the whole
			// control on resize by default.
			Invalidate();
		}
	}
}
