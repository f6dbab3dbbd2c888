using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using TalviRen.Gui;

namespace AltaNix.Drawing
{
    public class ImageOrientationDrawer
    {
        public ImageOrientationDrawer()
        {
            Top = 0;
            Left = 0;
            Width = 100;
            Height = 100;
            Font = SystemFonts.DefaultFont;
            NorthRotationCcwDegs = 0;
            EastIsCwFromNorth = false;
            BackColor = Color.Transparent;
        }
        public int Top { get; set; }
        public int Left { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public Font Font { get; set; }
        public double NorthRotationCcwDegs { get; set; }
        public bool EastIsCwFromNorth { get; set; }
        public Color BackColor { get; set; }

        public void Draw(Graphics g)
        {
            g.SmoothingMode = SmoothingMode.AntiAlias;

            // Point towards the left or right
            var width = Math.Max(24, Width / 2);
            var height = Math.Max(24, Height / 2);

            // Label info
            var nsz = g.MeasureString("N", Font);
            var esz = g.MeasureString("E", Font);
            var labelMargin = 3; // clearance for letters
            // Room for a letter: N needs its height above the arrow, E its width to the side, plus
            // 3 pixels clearance.
            var labelSpace = (int)Math.Max(nsz.Height, esz.Width) + labelMargin;

            // Sizes relative to radius
            var circOuterRadS = Math.Min(width, height) - labelSpace / 2; // Circle outside of arrow tips N/E labels

            // Clamped at zero so a label wider than the area cannot give negative arrows.
            var arrowTipLength = Math.Max(0, circOuterRadS - labelSpace / 2);
            // Integer division: a 34 pixel arrow gets a 6 pixel head and 3 pixel half width.
            var arrowHeadLength = arrowTipLength / 5;
            var arrowHeadHalfWidth = arrowHeadLength / 2;

            // The transform is saved because translate and rotate below change the caller's
            // Graphics; it is restored at the end.
            var old = g.Transform;

            // Move to top left of drawing area
            g.TranslateTransform(Left, Top);

            // Draw back color if needed
            if (BackColor != Color.Transparent)
            {
                using (var backB = new SolidBrush(BackColor))
                {
                    g.FillRectangle(backB, 0, 0, Width, Height);
                }
            }

            // Center for arrow directions
            g.TranslateTransform(width, height);

            // Rotate everything west/ccw by the rotation angle so north is in the given rotation from the east
            g.RotateTransform(-(float)NorthRotationCcwDegs);

            // Draw arrows
            var p = Pens.Red;
            var sf = new StringFormat();
            sf.LineAlignment = StringAlignment.Center;
            sf.Alignment = StringAlignment.Center;

            // N arrow
            g.DrawLine(p, 0, 0, 0, -arrowTipLength);
            g.DrawLine(p, 0, -arrowTipLength, -arrowHeadHalfWidth, -arrowTipLength + arrowHeadLength);
            g.DrawLine(p, 0, -arrowTipLength, arrowHeadHalfWidth, -arrowTipLength + arrowHeadLength);
            g.DrawString("N", Font, Brushes.Red, 0, -circOuterRadS, sf);

            // E arrow
            int sgn = -1; // east side left = CCW rotation from north
            // Negative x is left of north before rotation, which is the view of a plain sky image;
            // the flag mirrors east for flipped images.
            if (EastIsCwFromNorth) sgn = 1; // east side right = CW from north

            g.DrawLine(p, 0, 0, sgn * arrowTipLength, 0);
            g.DrawLine(p, sgn * arrowTipLength, 0, sgn * (arrowTipLength - arrowHeadLength), -arrowHeadHalfWidth);
            g.DrawLine(p, sgn * arrowTipLength, 0, sgn * (arrowTipLength - arrowHeadLength), arrowHeadHalfWidth);
            g.DrawString("E", Font, Brushes.Red, sgn * circOuterRadS, 0, sf);

            DrawUtil.DrawCenteredCircle(g, p, 0, 0, arrowTipLength);

            sf.Dispose();

            // restore coordinates
            g.Transform = old;
            old.Dispose();
        }
    }
}
