/*
 * Draws a simulated eyepiece view of a star field on each paint. The paint handler sets
 * StarField's pixel size from the client area, asks it for a fresh list of stars, and draws each
 * star as a grey disc sized and shaded by its Mag. It then adds optional labels, an orientation
 * marker, crosshairs and a text block. The context menu items hold the on/off state for the Show*
 * properties. Menu clicks, resizing and the mouse wheel only call Invalidate, so every visible
 * change happens in the paint handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TalviRen;
using AltaNix.Drawing;

namespace AltaNix.Controls
{
    [ComVisible(true)]
    public partial class ucVirtualEyepiece : UserControl
    {
        /// <summary>
        /// One drawer is reused for every paint; its box, rotation and font are reassigned just
        /// before each Draw.
        /// </summary>
        private ImageOrientationDrawer _imageOrientationDrawer;

        public ucVirtualEyepiece()
            : base()
        {
            // This must run before any Show* property is read, because those properties read the
            // menu items created here.
            InitializeComponent();

            // Double buffering composes the whole frame off-screen, so the Clear to black is never
            // shown on its own.
            DoubleBuffered = true;

            _imageOrientationDrawer = new ImageOrientationDrawer();

            // Created once and kept for the control's lifetime; the wheel handler changes its
            // ArcsecPerPixel and paint reads it back.
            StarField = new FakeStarField();

            // Started here so the stopwatch exists before the first paint; each completed paint
            // replaces it.
            TimeSinceLastRedrawEnded = Stopwatch.StartNew();

            // The wheel handler is not wired in the designer, so it is attached here.
            MouseWheel += UcVirtualEyepiece_MouseWheel;
        }

        [Browsable(false)]
        public FakeStarField StarField { get; private set; }

        /// <summary>
        /// The checked state of the menu item is the only storage. Setting this property does not
        /// repaint; the next paint picks up the new value.
        /// </summary>
        [Browsable(false)]
        public bool ShowMagnitudes
        {
            get
            {
                return showMagnitudesToolStripMenuItem.Checked;
            }
            set
            {
                showMagnitudesToolStripMenuItem.Checked = value;
            }
        }

        [Browsable(false)]
        public bool ShowCrosshairs
        {
            get
            {
                return showCrosshairsToolStripMenuItem.Checked;
            }
            set
            {
                showCrosshairsToolStripMenuItem.Checked = value;
            }
        }

        [Browsable(false)]
        public bool ShowFov
        {
            get
            {
                return showFOVToolStripMenuItem.Checked;
            }
            set
            {
                showFOVToolStripMenuItem.Checked = value;
            }
        }

        [Browsable(false)]
        public bool ShowDrawTime
        {
            get
            {
                return showDrawTimeToolStripMenuItem.Checked;
            }
            set
            {
                showDrawTimeToolStripMenuItem.Checked = value;
            }
        }

        [Browsable(false)]
        public bool ShowOrientation
        {
            get
            {
                return showOrientationToolStripMenuItem.Checked;
            }
            set
            {
                showOrientationToolStripMenuItem.Checked = value;
            }
        }

        /// <summary>
        /// A new stopwatch is started at the end of each paint, so Elapsed gives the time since the
        /// last completed paint. A paint that returns early for an empty client area leaves it
        /// running.
        /// </summary>
        [Browsable(false)]
        public Stopwatch TimeSinceLastRedrawEnded { get; private set; }

        private void ucVirtualEyepiece_Paint(object sender, PaintEventArgs e)
        {
            // Started before the star list is built, so the reported draw time includes Create as
            // well as the drawing.
            Stopwatch watch = Stopwatch.StartNew();

            // The pixel size is written before Create so the stars fit the current client size.
            StarField.XPixels = ClientSize.Width;
            StarField.YPixels = ClientSize.Height;

            // A zero-sized client area returns before Clear, so nothing is drawn and the redraw
            // stopwatch is not restarted.
            if ((StarField.XPixels <= 0) || (StarField.YPixels <= 0))
            {
                return;
            }

            bool isRaDecSpace = true;
            // Fields wider than 150 arcminutes (2.5 degrees) pass false to Create.
            if (StarField.FovXArcmin > 150.0)
            {
                isRaDecSpace = false;
            }

            List<FakeStar> starField = StarField.Create(isRaDecSpace);

            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.Clear(Color.Black);

            foreach (FakeStar fakeStar in starField)
            {
                // Mag is in thousandths of a magnitude. For example, Mag 5000 gives (20 - 5) / 3 =
                // 5 pixels, and Mag 20000 gives 0.
                float radius = (float)(((20.0 - fakeStar.Mag / 1000.0) / 3.0));
                // Brightness falls linearly to 0 at a Mag of 20000 and is clamped to 0 to 255, so
                // stars brighter than magnitude zero are full white. A Mag of 5000 gives 255 -
                // 63.75, which truncates to 191.
                int brightness = (int)(Math.Min(255, Math.Max(0, (255.0 - 255.0 * (fakeStar.Mag / 20000.0)))));

                // A Mag of -10000 or less stands for a disc. Its diameter in arcseconds is -10000
                // - Mag, so -10060 gives 60 arcsec, which at 1 arcsec per pixel gives a 30-pixel
                // radius. The disc is drawn full white.
                if (fakeStar.Mag <= -10000)
                {
                    double diskDiameterArcsecs = -10000 - fakeStar.Mag;
                    radius = (float)(diskDiameterArcsecs / StarField.ArcsecPerPixel / 2.0);
                    brightness = 255;
                }

                using (Brush brush = new SolidBrush(Color.FromArgb(brightness, brightness, brightness)))
                {
                    // The ellipse is placed so that it is centred on the star's X and Y.
                    g.FillEllipse(brush, (float)(fakeStar.X - radius), (float)(fakeStar.Y - radius), 2 * radius, 2 * radius);
                }

                // Labels appear only for Mag below 10000, that is, brighter than magnitude 10.
                // They sit just right of the disc edge, so 5432 prints "5.4".
                if (ShowMagnitudes && fakeStar.Mag < 10000)
                {
                    double magnitude = fakeStar.Mag / 1000.0;
                    g.DrawString(magnitude.ToString("0.0"), Font, Brushes.White, (float)(fakeStar.X + radius), (float)fakeStar.Y);
                }
            }

            if (ShowOrientation)
            {
                _imageOrientationDrawer.Top = 10;
                _imageOrientationDrawer.Left = 10;
                _imageOrientationDrawer.Width = 80;
                _imageOrientationDrawer.Height = 80;
                // The sign is flipped because the drawer takes a counter-clockwise north angle.
                _imageOrientationDrawer.NorthRotationCcwDegs = -StarField.RotationDegs;
                _imageOrientationDrawer.Font = Font;
                _imageOrientationDrawer.Draw(g);
            }

            if (ShowCrosshairs)
            {
                using (Pen pen = new Pen(Color.DarkGoldenrod))
                {
                    pen.DashStyle = DashStyle.Dash;

                    // These lines use Width and Height, the whole control, rather than ClientSize,
                    // and integer halves.
                    g.DrawLine(pen, Width / 2, 0, Width / 2, Height);
                    g.DrawLine(pen, 0, Height / 2, Width, Height / 2);
                }
            }

            string drawString = "";
            if (ShowFov)
            {
                // An 80 by 60 arcminute field prints as 80.0x60.0'.
                drawString += String.Format("{0:0.0}x{1:0.0}'" + Environment.NewLine, StarField.FovXArcmin, StarField.FovYArcmin);
            }

            if (ShowDrawTime)
            {
                // The time is read before the text is drawn, so drawing the text itself is not
                // counted.
                drawString += watch.ElapsedMilliseconds + " ms" + Environment.NewLine;
            }

            if (drawString != "")
            {
                // The text starts 50 pixels above the bottom edge, which leaves room for the two
                // possible lines.
                g.DrawString(drawString, Font, Brushes.White, 10, Height - 50);
            }

            TimeSinceLastRedrawEnded = Stopwatch.StartNew();
        }

        private void ucVirtualEyepiece_SizeChanged(object sender, EventArgs e)
        {
            // The next paint rebuilds the star field for the new client size.
            Invalidate();
        }

        /// <summary>
        /// All five menu items share this handler; CheckOnClick has already toggled the item before
        /// it runs.
        /// </summary>
        private void menuSettingsUpdated_Click(object sender, EventArgs e)
        {
            Invalidate();
        }

        /// <summary>
        /// Each wheel notch scales the plate scale by 1.1. The limits keep the field under 30
        /// degrees wide and the scale above 0.2 arcsec per pixel. The check comes before the step,
        /// so one step can overshoot a limit. The field is repainted at the new scale.
        /// </summary>
        private void UcVirtualEyepiece_MouseWheel(object sender, MouseEventArgs e)
        {
            if (e.Delta > 0)
            {
                if (StarField.FovXArcmin < 30.0 * 60.0)
                {
                    StarField.ArcsecPerPixel *= 1.1;
                }
            }
            else if (e.Delta < 0)
            {
                if (StarField.ArcsecPerPixel > 0.2)
                {
                    StarField.ArcsecPerPixel /= 1.1;
                }
            }
            // This repaints even when a limit blocked the step.
            Invalidate();
        }
    }
}
