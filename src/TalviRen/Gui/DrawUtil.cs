/*
 * Draws a circle of radius r centred on (cx, cy) by passing DrawEllipse its bounding square.
 */
using System.Drawing;

namespace TalviRen.Gui
{
    /// <summary>
    /// GDI+ drawing helpers.
    /// </summary>
    public static class DrawUtil
    {
        public static void DrawCenteredCircle(Graphics g, Pen pen, float cx, float cy, float r)
        {
            g.DrawEllipse(pen, cx - r, cy - r, 2 * r, 2 * r);
        }
    }
}
