/*
 * Projects sky objects onto a synthetic image with FakeStarField and checks where they land, how
 * magnitudes are scaled and how planets are encoded. It then renders VirtualEyepieceForm and the
 * orientation marker and inspects their pixels. FieldAt gives a 512 × 512 field at 1 arcsec per
 * pixel, so pixel offsets from the centre (256, 256) equal arcseconds, with north up and east
 * left. Create(false) yields Sirius alone or the Moon's disc in these tests, while Create(true)
 * adds stars read from stars.txt in CatalogDir. Magnitudes come back multiplied by 1000.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AltaNix.Controls;
using AltaNix.Drawing;
using AltaNix.Forms;
using TalviRen.Astro;
using TalviRen.Maths;
using Xunit;

namespace TalviRen.Tests
{
    public class StarFieldTests
    {
        /// <summary>
        /// Sirius's J2000 place in degrees.
        /// </summary>
        private const double SiriusRaDegs = 101.287155, SiriusDecDegs = -16.716116;

        /// <summary>
        /// At Epoch 2000 objects sit at their J2000 places; the proper-motion test moves it to
        /// 2050.
        /// </summary>
        private static FakeStarField FieldAt(double raDegs, double decDegs)
        {
            return new FakeStarField
            {
                CenterRaRadsJ2000 = MathUtil.DegsToRads(raDegs),
                CenterDecRadsJ2000 = MathUtil.DegsToRads(decDegs),
                XPixels = 512,
                YPixels = 512,
                ArcsecPerPixel = 1,
                Epoch = 2000,
                CatalogDir = Path.GetTempPath()
            };
        }

        [Fact]
        public void CatalogStarAtTheCentreComesOutAtTheImageCentre()
        {
            var stars = FieldAt(SiriusRaDegs, SiriusDecDegs).Create(false);
            var sirius = Assert.Single(stars);
            // 512 / 2 = 256 exactly, so the centre is pixel 256, not 255.5.
            Assert.Equal(256.0, sirius.X, 6);
            Assert.Equal(256.0, sirius.Y, 6);
            // -1.44 times 1000.
            Assert.Equal(-1440.0, sirius.Mag, 3);
        }

        [Fact]
        public void OffsetStarsMoveWithRotationAndLeaveTheField()
        {
            // The centre is 100 arcsec south of Sirius, so Sirius is 100 pixels north of it.
            var field = FieldAt(SiriusRaDegs, SiriusDecDegs - 100 / 3600.0);
            // At 1 arcsec per pixel with north up, 100 arcsec north is Y 256 - 100 = 156.
            var star = Assert.Single(field.Create(false));
            Assert.Equal(256.0, star.X, 1);
            Assert.Equal(156.0, star.Y, 1);

            // A 90° rotation turns north from up to the right, so Sirius moves to X 256 + 100 =
            // 356 on the centre row.
            field.RotationDegs = 90;
            star = Assert.Single(field.Create(false));
            Assert.Equal(356.0, star.X, 1);
            Assert.Equal(256.0, star.Y, 1);

            // The 90° rotation still holds, so 300 arcsec puts Sirius at X 556, beyond the
            // 512-pixel width, and nothing is returned.
            field.CenterDecRadsJ2000 = MathUtil.DegsToRads(SiriusDecDegs - 300 / 3600.0);
            Assert.Empty(field.Create(false));
        }

        [Fact]
        public void ProperMotionIsAppliedFromTheCatalogPlaceEveryTime()
        {
            var field = FieldAt(SiriusRaDegs, SiriusDecDegs);
            field.Epoch = 2050;
            // The two calls must agree, because proper motion is applied to the catalogue place
            // each time, not added to the previous result.
            var first = Assert.Single(field.Create(false));
            var second = Assert.Single(field.Create(false));
            Assert.Equal(first.X, second.X, 9);
            Assert.Equal(first.Y, second.Y, 9);
            // 50 years of -1223 mas/yr in Dec moves Sirius about 61 pixels south (down).
            Assert.Equal(256 + 61.15, first.Y, 0);
        }

        [Fact]
        public void Ucac4StarsInTheFieldAreAdded()
        {
            var dir = Path.Combine(Path.GetTempPath(), "talviren-ucac4-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // 60 arcsec east as RA: cos(-16.716°) is 0.9577, so the RA step is 62.65 arcsec, or
            // 0.017403°.
            double eastRa = SiriusRaDegs + 60 / 3600.0 / Math.Cos(MathUtil.DegsToRads(SiriusDecDegs));
            // Three entries: 60 arcsec east of Sirius at magnitude 12.345, 36 arcsec (0.01°) north
            // of that at magnitude 21.0, and one at RA 10°, Dec 10°, far outside the field. Only
            // the first joins Sirius in the result.
            File.WriteAllLines(Path.Combine(dir, "stars.txt"), new[]
            {
                string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1} 12.345", eastRa, SiriusDecDegs),
                string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1} 21.0", eastRa, SiriusDecDegs + 0.01),
                "10.0 10.0 5.0"
            });
            var field = FieldAt(SiriusRaDegs, SiriusDecDegs);
            field.CatalogDir = dir;
            var stars = field.Create(true);
            Assert.Equal(2, stars.Count);
            var faint = stars.Single(s => s.Mag > 0);
            // 12.345 × 1000.
            Assert.Equal(12345.0, faint.Mag);
            // East is to the left: 256 - 60 = 196, on the centre row.
            Assert.Equal(256 - 60.0, faint.X, 1);
            Assert.Equal(256.0, faint.Y, 1);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void PlanetsComeOutAsDiscs()
        {
            var planets = new Planets(MathUtil.DegsToRads(30.0), MathUtil.DegsToRads(-110.0), 0, "EMBEDDED_RESOURCE");
            planets.CalculateAllPositions(AstroTime.JulianDay());
            var moon = planets.All.Get(PlanetNames.Moon);
            // Centred on the Moon at 10 arcsec per pixel, its disc is the single object with
            // magnitude -10000 or below.
            var field = FieldAt(MathUtil.RadsToDegs(moon.RA), MathUtil.RadsToDegs(moon.Dec));
            field.ArcsecPerPixel = 10;
            var disc = Assert.Single(field.Create(false), s => s.Mag <= -10000);
            // That is, Mag between -12050 and -11700.
            Assert.InRange(-10000 - disc.Mag, 1700, 2050);
            // Within 6 pixels, 60 arcsec at this scale, of the centre.
            Assert.InRange(disc.X, 250, 262);
            Assert.InRange(disc.Y, 250, 262);
        }

        // Meeus example 33.a (Venus, 1992 December 20.0), its apparent place taken back to J2000.
        [Fact]
        public void PlanetPositionsAgreeWithAWorkedExample()
        {
            var planets = new Planets(0, 0, 0, "EMBEDDED_RESOURCE");
            planets.CalculateAllPositions(2448976.5);
            var venus = planets.All.Get(PlanetNames.Venus);
            // RA to one decimal place of a degree, Dec within 0.05° and distance within 0.002 AU.
            Assert.Equal(316.2721, MathUtil.RadsToDegs(venus.RA), 1);
            Assert.InRange(MathUtil.RadsToDegs(venus.Dec), -18.8597 - 0.05, -18.8597 + 0.05);
            Assert.InRange(venus.Distance, 0.9109 - 0.002, 0.9109 + 0.002);

            // Meeus example 25.a: the Sun at 1992 October 13.0.
            planets.CalculateAllPositions(2448908.5);
            var sun = planets.All.Get(PlanetNames.Sun);
            // Sun distance within 0.0005 AU and RA within 0.15°.
            Assert.InRange(sun.Distance, 0.99760 - 0.0005, 0.99760 + 0.0005);
            Assert.InRange(MathUtil.RadsToDegs(sun.RA), 198.38 - 0.15, 198.38 + 0.15);
        }
    }

    public class EyepieceWindowTests
    {
        [Fact]
        public void EyepieceWindowPaintsTheFieldAndShowsOnce()
        {
            var form = new VirtualEyepieceForm();
            try
            {
                // Centred on Vega at 2 arcsec per pixel, with every overlay turned on so each can
                // be found in the pixels.
                var eyepiece = form.VirtualEyepiece;
                eyepiece.StarField.CenterRaRadsJ2000 = MathUtil.DegsToRads(279.234735);
                eyepiece.StarField.CenterDecRadsJ2000 = MathUtil.DegsToRads(38.783689);
                eyepiece.StarField.ArcsecPerPixel = 2;
                eyepiece.StarField.Epoch = 2000;
                eyepiece.ShowMagnitudes = true;
                eyepiece.ShowCrosshairs = true;
                eyepiece.ShowFov = true;
                eyepiece.ShowOrientation = true;
                form.Show();
                // Processes the pending show and layout messages before rendering.
                Application.DoEvents();

                using (var bitmap = new Bitmap(eyepiece.Width, eyepiece.Height))
                {
                    // DrawToBitmap renders the control into the bitmap so colours can be read back
                    // with GetPixel.
                    eyepiece.DrawToBitmap(bitmap, new Rectangle(0, 0, eyepiece.Width, eyepiece.Height));
                    int cx = eyepiece.ClientSize.Width / 2, cy = eyepiece.ClientSize.Height / 2;
                    // Vega at the centre, drawn white and large.
                    Assert.True(bitmap.GetPixel(cx + 3, cy + 3).R > 200);
                    // Dashed crosshair along the middle row, away from the star.
                    var crosshair = Enumerable.Range(5, 30).Select(x => bitmap.GetPixel(x, eyepiece.Height / 2)).ToList();
                    Assert.Contains(crosshair, c => c.ToArgb() == Color.DarkGoldenrod.ToArgb());
                    // Red orientation marker in the top-left corner, white text near the bottom.
                    Assert.True(Pixels(bitmap, 10, 10, 80, 80).Any(c => c.R > 150 && c.G < 100));
                    Assert.True(Pixels(bitmap, 10, eyepiece.Height - 50, 80, 20).Any(c => c.R > 200 && c.G > 200));
                    // The magnitude label to the right of Vega.
                    Assert.True(Pixels(bitmap, cx + 12, cy, 40, 15).Any(c => c.R > 200 && c.G > 200));
                }

                double scale = eyepiece.StarField.ArcsecPerPixel;
                int paints = 0;
                eyepiece.Paint += (s, e) => paints++;
                // OnMouseWheel is protected, so reflection raises it with a delta of 120, one
                // wheel notch.
                typeof(Control).GetMethod("OnMouseWheel", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .Invoke(eyepiece, new object[] { new MouseEventArgs(MouseButtons.None, 0, 10, 10, 120) });
                // One notch scales ArcsecPerPixel by 1.1: 2 becomes 2.2.
                Assert.Equal(scale * 1.1, eyepiece.StarField.ArcsecPerPixel, 9);
                Application.DoEvents();
                // The zoom causes at least one repaint once messages are processed.
                Assert.True(paints > 0);

                // Sirius (-1.44) is brighter than magnitude zero and is drawn at full white.
                eyepiece.StarField.CenterRaRadsJ2000 = MathUtil.DegsToRads(101.287155);
                eyepiece.StarField.CenterDecRadsJ2000 = MathUtil.DegsToRads(-16.716116);
                using (var bitmap = new Bitmap(eyepiece.Width, eyepiece.Height))
                {
                    eyepiece.DrawToBitmap(bitmap, new Rectangle(0, 0, eyepiece.Width, eyepiece.Height));
                    Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(eyepiece.ClientSize.Width / 2 + 3, eyepiece.ClientSize.Height / 2 + 3).ToArgb());
                }

                // Showing a second eyepiece window disposes it instead, leaving only the first
                // open, which can still be shown.
                var second = new VirtualEyepieceForm();
                second.Show();
                Assert.True(second.IsDisposed);
                Assert.Single(Application.OpenForms.OfType<VirtualEyepieceForm>());
                form.Show();
                Assert.True(form.Visible);
            }
            finally
            {
                form.Close();
                form.Dispose();
            }
        }

        private static Color[] Pixels(Bitmap bitmap, int x, int y, int w, int h)
        {
            // Columns x to x + w - 1 outer, rows y to y + h - 1 inner; every point must lie inside
            // the bitmap or GetPixel throws.
            return (from i in Enumerable.Range(x, w) from j in Enumerable.Range(y, h) select bitmap.GetPixel(i, j)).ToArray();
        }

        [Fact]
        public void OrientationMarkerPointsNorthAsRotated()
        {
            using (var bitmap = new Bitmap(100, 100))
            using (var g = Graphics.FromImage(bitmap))
            {
                // On a 100 × 100 canvas the marker centres on (50, 50). By default north points up
                // to (50, 35) and east left to (35, 50), with nothing to the right.
                var drawer = new ImageOrientationDrawer();
                g.Clear(Color.Black);
                drawer.Draw(g);
                Assert.True(RedNear(bitmap, 50, 35));
                Assert.True(RedNear(bitmap, 35, 50));
                Assert.False(RedNear(bitmap, 65, 50));

                g.Clear(Color.Black);
                // Turning 90° counter-clockwise moves north to the left (35, 50) and east down to
                // (50, 65).
                drawer.NorthRotationCcwDegs = 90;
                drawer.Draw(g);
                Assert.True(RedNear(bitmap, 35, 50));
                Assert.False(RedNear(bitmap, 50, 35));
                Assert.True(RedNear(bitmap, 50, 65));
            }

            using (var form = new Form())
            {
                // With EastIsCwFromNorth set, east appears on the right at (65, 50) instead of the
                // left.
                var control = new ucImageOrientation { Size = new Size(100, 100), EastIsCwFromNorth = true, BackColor = Color.Black };
                form.Controls.Add(control);
                form.Show();
                using (var bitmap = new Bitmap(100, 100))
                {
                    control.DrawToBitmap(bitmap, new Rectangle(0, 0, 100, 100));
                    Assert.True(RedNear(bitmap, 50, 35));
                    Assert.True(RedNear(bitmap, 65, 50));
                    Assert.False(RedNear(bitmap, 35, 50));
                }
            }
        }

        private static bool RedNear(Bitmap bitmap, int x, int y)
        {
            // Searches the 3 × 3 block around the point for a strongly red pixel, so a line
            // passing within one pixel still counts.
            return Pixels(bitmap, x - 1, y - 1, 3, 3).Any(c => c.R > 100 && c.G < 60 && c.B < 60);
        }
    }
}
