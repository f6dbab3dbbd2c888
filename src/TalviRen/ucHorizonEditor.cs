/*
 * A WinForms control that plots a LocalHorizon as a filled profile against an azimuth axis from
 * -20 to 380 degrees and lets the user draw that profile with the mouse. AltAzToXY and XYToAltAz
 * convert between degrees and pixels inside DrawAreaRect, which sits right of and above margins
 * sized from label text. MouseDown starts a drag and records an anchor point. MouseMove turns the
 * anchor and cursor into degrees and writes a straight ramp of altitudes into the horizon in the
 * way DrawMode selects, then MouseUp ends the drag. The strips beyond 0 and 360 show wrapped
 * copies of the same samples and are greyed out when painted.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using TalviRen.Maths;

namespace TalviRen
{
    public partial class ucHorizonEditor : UserControl
    {
        #region Members

        /// <summary>
        /// Pixel margins measured once in the constructor: the left one fits the rotated "Altitude"
        /// label plus the "90" tick text, and the bottom one fits a two-line azimuth tick plus the
        /// "Azimuth" label.
        /// </summary>
        private int LeftSpacing;
        private int BottomSpacing;

        /// <summary>
        /// Drag anchor in client pixels, -1 until the first press.
        /// </summary>
        private int lastMouseDownX = -1;
        private int lastMouseDownY = -1;
        private bool _isDragging = false;

        /// <summary>
        /// The axis runs 20 degrees past each end, 400 degrees in all, so edits across north show
        /// on both sides.
        /// </summary>
        private int MinAzimuthDegs = -20;
        private int MaxAzimuthDegs = 380;

        #endregion // Members

        #region Lifecycle

        public ucHorizonEditor()
        {
            this.InitializeComponent();

            this.DoubleBuffered = true;

            // A fresh, all-zero horizon; assigning another one through the property does not
            // trigger a repaint by itself.
            this.LocalHorizon = new LocalHorizon();
            this.HorizonBrush = Brushes.Brown;

            // Measured with the font current at construction, so a later font change does not
            // resize the margins.
            this.LeftSpacing = TextRenderer.MeasureText("Altitude", this.Font).Height + 5 + TextRenderer.MeasureText("90", this.Font).Width;
            this.BottomSpacing = TextRenderer.MeasureText("360" + Environment.NewLine + "North", this.Font).Height + TextRenderer.MeasureText("Azimuth", this.Font).Height + 8;
        }

        #endregion // Lifecycle

        public LocalHorizon LocalHorizon
        {
            get;
            set;
        }

        public HorizonDrawMode DrawMode
        {
            get;
            set;
        }

        public Brush HorizonBrush
        {
            get;
            set;
        }

        public Rectangle DrawAreaRect
        {
            get
            {
                return new Rectangle(this.LeftSpacing + this.Padding.Left,
                                    this.Padding.Top,
                                    this.Width - this.LeftSpacing - this.Padding.Left - this.Padding.Right,
                                    this.Height - this.BottomSpacing - this.Padding.Top - this.Padding.Bottom);
            }
        }

        #region Private Methods

        /// <summary>
        /// Linear in both axes: azimuth -20 maps to the left edge, 380 to the right edge and 180 to
        /// the middle, since (180+20)/400 = 0.5; altitude 90 maps to the top and 0 to the bottom.
        /// </summary>
        private Point AltAzToXY(double altDegs, double azDegs)
        {
            var drawRect = this.DrawAreaRect;

            int x = MathUtil.RoundInt(drawRect.X + drawRect.Width * ((azDegs - MinAzimuthDegs) / (MaxAzimuthDegs - MinAzimuthDegs)));
            int y = MathUtil.RoundInt(drawRect.Y + drawRect.Height * ((90 - altDegs) / 90.0));

            return new Point(x, y);
        }

        /// <summary>
        /// Exact inverse of AltAzToXY without clamping, so a point above the area gives an altitude
        /// over 90; callers clamp altitude themselves.
        /// </summary>
        private void XYToAltAz(int x, int y, out double altDegs, out double azDegs)
        {
            var drawRect = this.DrawAreaRect;

            azDegs = MinAzimuthDegs + ((x - drawRect.X) * (MaxAzimuthDegs - MinAzimuthDegs)) / (double)drawRect.Width;
            altDegs = ((drawRect.Y + drawRect.Height - y) * 90) / (double)drawRect.Height;
        }

        #endregion // Private Methods

        #region Event Handlers

        private void UcHorizonEditor_Paint(object sender, PaintEventArgs e)
        {
            var gfx = e.Graphics;

            var drawRect = this.DrawAreaRect;
            var yZero = drawRect.Y + drawRect.Height;

            // background
            gfx.FillRectangle(Brushes.Black, drawRect);

            // local horizon
            var numAzDegs = this.MaxAzimuthDegs - this.MinAzimuthDegs;

            // One vertex per whole degree from -20 to 379, plus three more that close the shape
            // down to the bottom corners.
            Point[] horizonPoints = new Point[numAzDegs + 3];

            // Negative and over-360 degrees read the wrapped samples through GetAltitudeDegs,
            // which is why the outer strips mirror the ends of the profile.
            for (int iAz = 0; iAz < numAzDegs; iAz++)
            {
                int azDegs = this.MinAzimuthDegs + iAz;
                double altDegs = this.LocalHorizon.GetAltitudeDegs(azDegs);

                var hp = this.AltAzToXY(altDegs, azDegs);

                horizonPoints[iAz] = hp;
            }

            // close the polygon
            horizonPoints[numAzDegs] = new Point(drawRect.Right, horizonPoints[numAzDegs - 1].Y);
            // From the last profile point the outline runs down the right edge and along the
            // bottom, and FillPolygon then closes it back to the first profile point.
            horizonPoints[numAzDegs + 1] = new Point(drawRect.Right, drawRect.Bottom);
            horizonPoints[numAzDegs + 2] = new Point(drawRect.Left, drawRect.Bottom);

            gfx.FillPolygon(this.HorizonBrush, horizonPoints);
            gfx.DrawLines(Pens.White, horizonPoints);

            using (Pen gridPen = new Pen(Color.DarkGray))
            {
                gridPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;

                // coord system
                int altDegs = 10;
                // Dotted grid lines every 10 degrees of altitude, each labelled right-aligned in
                // the left margin.
                while (altDegs <= 90)
                {
                    Point polarPoint = this.AltAzToXY(altDegs, 0);
                    gfx.DrawLine(gridPen, drawRect.Left, polarPoint.Y, drawRect.Right, polarPoint.Y);
                    var rect = new Rectangle(0, polarPoint.Y - 20, drawRect.Left - 3, 40);

                    var stringFormat = new StringFormat();
                    stringFormat.Alignment = StringAlignment.Far;
                    stringFormat.LineAlignment = StringAlignment.Center;
                    gfx.DrawString(altDegs.ToString(), Font, Brushes.Black, rect, stringFormat);
                    stringFormat.Dispose();

                    altDegs += 10;
                }

                int azDegs = 0;
                // Vertical grid lines every 30 degrees from 0 to 360, since 390 is past the axis;
                // negative azimuths get no line, and the four compass directions get an extra
                // label line.
                while (azDegs <= MaxAzimuthDegs)
                {
                    Point radialPoint = this.AltAzToXY(0, azDegs);
                    gfx.DrawLine(gridPen, radialPoint.X, drawRect.Top, radialPoint.X, drawRect.Bottom);
                    var rect = new Rectangle(radialPoint.X - 20, drawRect.Bottom, 40, Height - drawRect.Bottom);

                    var stringFormat = new StringFormat();
                    stringFormat.Alignment = StringAlignment.Center;

                    string compassPoint = null;
                    if (azDegs == 0 || azDegs == 360)
                    {
                        compassPoint = "North";
                    }
                    else if (azDegs == 90)
                    {
                        compassPoint = "East";
                    }
                    else if (azDegs == 180)
                    {
                        compassPoint = "South";
                    }
                    else if (azDegs == 270)
                    {
                        compassPoint = "West";
                    }

                    string str = azDegs.ToString();
                    if (compassPoint != null)
                    {
                        str += Environment.NewLine + compassPoint;
                    }

                    gfx.DrawString(str, Font, Brushes.Black, rect, stringFormat);
                    stringFormat.Dispose();

                    azDegs += 30;
                }
            }

            // axes labels
            var axisRect = new Rectangle(0, drawRect.Top, drawRect.Left, drawRect.Height);
            var stringFormat2 = new StringFormat();
            stringFormat2.Alignment = StringAlignment.Near;
            stringFormat2.LineAlignment = StringAlignment.Center;

            using (Font labelFont = new Font(Font, FontStyle.Bold))
            {
                SizeF size = gfx.MeasureString("Altitude", labelFont);
                // Moves the origin into the left margin, half the text width below the vertical
                // centre, then rotates so "Altitude" reads bottom to top centred on the area; the
                // reset keeps later drawing unrotated.
                gfx.TranslateTransform(this.Padding.Left, drawRect.Top + drawRect.Height / 2.0f + size.Width / 2.0f);
                gfx.RotateTransform(-90);
                gfx.DrawString("Altitude", labelFont, Brushes.Black, 0, 0);
                gfx.ResetTransform();

                axisRect = new Rectangle(drawRect.Left, this.Height - 20, drawRect.Width, 20);
                stringFormat2.Dispose();
                stringFormat2 = new StringFormat();
                stringFormat2.Alignment = StringAlignment.Center;

                gfx.DrawString("Azimuth", labelFont, Brushes.Black, axisRect, stringFormat2);
                stringFormat2.Dispose();
            }

            // hide the parts of the area that aren't on the actual horizon
            using (Brush obscuredBrush = new SolidBrush(Color.FromArgb(128, 64, 64, 64)))
            {
                // the part less than north
                var width = AltAzToXY(0, 0).X - AltAzToXY(0, MinAzimuthDegs).X;
                gfx.FillRectangle(obscuredBrush, drawRect.Left, drawRect.Top, width, drawRect.Height);

                // the part more than north
                width = AltAzToXY(0, MaxAzimuthDegs).X - AltAzToXY(0, 360).X;
                gfx.FillRectangle(obscuredBrush, drawRect.Right - width, drawRect.Top, width, drawRect.Height);
            }

            gfx.DrawRectangle(Pens.Black, drawRect);
        }

        private void UcHorizonEditor_Resize(object sender, EventArgs e)
        {
            this.Invalidate();
        }

        private void UcHorizonEditor_MouseMove(object sender, MouseEventArgs e)
        {
            // Outside the plot no editing happens, but the drag stays active and resumes once the
            // cursor returns.
            if (!this.DrawAreaRect.Contains(e.Location))
            {
                this.Cursor = Cursors.Default;
                return;
            }

            var st = Stopwatch.StartNew();

            this.Cursor = Cursors.Cross;

            if (this._isDragging)
            {
                int x1;
                int y1;
                int x2;
                int y2;

                // Orders the endpoints so the ramp always runs from the lower azimuth upward.
                if (this.lastMouseDownX < e.X)
                {
                    x1 = this.lastMouseDownX;
                    y1 = this.lastMouseDownY;
                    x2 = e.X;
                    y2 = e.Y;
                }
                else
                {
                    x1 = e.X;
                    y1 = e.Y;
                    x2 = this.lastMouseDownX;
                    y2 = this.lastMouseDownY;
                }

                // FlatLine uses the anchor height at both ends, so the ramp is horizontal at the
                // altitude where the button was pressed.
                if (this.DrawMode == HorizonDrawMode.FlatLine)
                {
                    y1 = this.lastMouseDownY;
                    y2 = this.lastMouseDownY;
                }

                double startAltDegs;
                double startAzDegs;
                this.XYToAltAz(x1, y1, out startAltDegs, out startAzDegs);

                double endAltDegs;
                double endAzDegs;
                this.XYToAltAz(x2, y2, out endAltDegs, out endAzDegs);

                startAltDegs = startAltDegs.Clamp(0, 90);
                endAltDegs = endAltDegs.Clamp(0, 90);

                double dAzDegs = endAzDegs - startAzDegs;

                double dAltDegs = endAltDegs - startAltDegs;

                // Lines mode keeps the horizon from MouseDown in the backup and restores it on
                // every move, so only the line to the current cursor is applied.
                if (this.DrawMode == HorizonDrawMode.Lines)
                {
                    // copy from backup to overwrite everything since last the point we are anchored at
                    this.LocalHorizon.CopyFromBackup();
                }

                // Steps one degree at a time and stops before the end, so equal x values write
                // nothing and dAzDegs is never zero inside the loop. A start of 10.4 writes 10.4,
                // 11.4 and so on, each rounded to its sample by SetAltitudeDegs.
                for (double azDegs = startAzDegs; azDegs < endAzDegs; azDegs++)
                {
                    // linear like Stellarium
                    double fraction = (azDegs - startAzDegs) / dAzDegs;
                    double altDegs = startAltDegs + fraction * dAltDegs;

                    // reflect into main range
                    var reflectedAzDegs = azDegs.Rerange(0, 360);
                    
                    // Setting the property back to true flushes the notification that
                    // SetAltitudeDegs queued, so a listener is still told once for each sample
                    // written.
                    this.LocalHorizon.UseHorizonUpdatedEvent = false;
                    this.LocalHorizon.SetAltitudeDegs(azDegs, altDegs);
                    this.LocalHorizon.UseHorizonUpdatedEvent = true;
                }

                // Freehand moves the anchor to the cursor so the next stroke continues from here,
                // FlatLine advances only its x to keep the original height, and Lines keeps the
                // anchor fixed.
                if (this.DrawMode == HorizonDrawMode.Freehand)
                {
                    this.lastMouseDownX = e.X;
                    this.lastMouseDownY = e.Y;
                }
                else if (this.DrawMode == HorizonDrawMode.FlatLine)
                {
                    this.lastMouseDownX = e.X;
                }
                else if (this.DrawMode == HorizonDrawMode.Lines)
                {
                }

                // Refresh repaints at once rather than waiting for a later paint message.
                this.Refresh();

                Trace.WriteLine("Finished " + st.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Any mouse button starts a drag from the pressed point.
        /// </summary>
        private void UcHorizonEditor_MouseDown(object sender, MouseEventArgs e)
        {
            this._isDragging = true;

            this.lastMouseDownX = e.X;
            this.lastMouseDownY = e.Y;

            if (this.DrawMode == HorizonDrawMode.Lines)
            {
                // copy horizon to backup so we have something to restore
                this.LocalHorizon.CopyToBackup();
            }
        }

        private void UcHorizonEditor_MouseUp(object sender, MouseEventArgs e)
        {
            // Ending the drag makes later moves only update the cursor; the next press sets a new
            // anchor.
            this._isDragging=false;
        }

        #endregion // Event Handlers
    }
}
