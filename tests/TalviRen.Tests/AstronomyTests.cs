/*
 * Unit tests pin the astronomy code to known reference values: sexagesimal parsing and formatting,
 * angle wrapping, Julian day and sidereal time, equatorial-to-horizontal conversion, precession,
 * refraction, the Sun's place, temperatures, vectors and the named-star catalogue. LocalHorizon is
 * checked for per-degree storage, clamping, batched update events, backup, and save and open that
 * do not depend on the current culture. It must also leave its data untouched when a file fails to
 * load. The editor test shows a real form, calls the editor's protected mouse handlers through
 * reflection, then samples a rendered bitmap.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using TalviRen.Astro;
using TalviRen.Catalogs;
using Xunit;

namespace TalviRen.Tests
{
    public class AngleTests
    {
        [Fact]
        public void ParsesAndFormatsSexagesimal()
        {
            Assert.Equal(12.5, Angle.FromDms("12d30m").Degs, 9);
            // The leading minus applies to the whole value, not just the degrees field: 11 + 12/60
            // + 13/3600 = 11.2036111, then negated.
            Assert.Equal(-11.2036111, Angle.FromDms("-11:12:13").Degs, 6);
            // Surrounding and repeated spaces are accepted as separators.
            Assert.Equal(-12.5, Angle.FromDms(" -12  30 ").Degs, 9);
            Assert.Equal("05:30:00.0", Angle.FromHms("5 30").ToHms());
            // 59.97 seconds rounds to 60.0 at one decimal, so the formatter must carry into
            // minutes and hours and print 06:00:00.0 rather than 05:59:60.0.
            Assert.Equal("06:00:00.0", Angle.FromHms("5:59:59.97").ToHms());
            Assert.Equal("-45:30:15.5", Angle.FromDegs(-(45 + 30 / 60.0 + 15.5 / 3600)).ToDms());
        }

        [Fact]
        public void RejectsMalformedSexagesimal()
        {
            // Four fields and non-numeric text are both rejected with FormatException.
            Assert.Throws<FormatException>(() => Angle.FromDms("1:2:3:4"));
            Assert.Throws<FormatException>(() => Angle.FromDms("abc"));
        }

        [Fact]
        public void WrapsIntoRanges()
        {
            // Ranges are half-open: -30 becomes 330 and 360 maps to 0, and 13 hours becomes -11 in
            // the range -12 to 12.
            Assert.Equal(330.0, Angle.FromDegs(-30).RerangeDegs(0, 360).Degs, 9);
            Assert.Equal(0.0, Angle.FromDegs(360).RerangeDegs(0, 360).Degs, 9);
            Assert.Equal(-11.0, Angle.FromHours(13).RerangeHours(-12, 12).Hours, 9);
            // A circular range may cross zero: 340 to 10 covers 350.
            Assert.True(Angle.FromDegs(350).IsInCircularRange(Angle.FromDegs(340), Angle.FromDegs(10)));
        }
    }

    public class TimeAndCoordinateTests
    {
        // Meeus, Astronomical Algorithms, examples 7.a and 12.a/12.b.
        [Fact]
        public void JulianDayAndSiderealTime()
        {
            Assert.Equal(2451545.0, AstroTime.JulianDay(new DateTime(2000, 1, 1, 12, 0, 0)), 9);
            Assert.Equal(2436116.31, AstroTime.JulianDay(1957, 10, 4.81), 9);
            Assert.Equal(13 + 10 / 60.0 + 46.3668 / 3600, AstroTime.Gmst(2446895.5).Hours, 6);
            Assert.Equal(8 + 34 / 60.0 + 57.0896 / 3600, AstroTime.Gmst(AstroTime.JulianDay(1987, 4, 10, 19, 21, 0)).Hours, 5);
            // Julian epochs count Julian years of 365.25 days from J2000: 2451545.0 + 365.25 =
            // 2451910.25 is epoch 2001.0, and ACT.JulianDay inverts it.
            Assert.Equal(2001.0, ACT.JulianEpoch(2451910.25), 9);
            Assert.Equal(2451910.25, ACT.JulianDay(2001.0), 9);
        }

        // Meeus example 13.b: Venus from Washington, 1987 April 10, 19:21 UT.
        [Fact]
        public void RaDecToAltAzAndBack()
        {
            // Longitude is negative west of Greenwich in this convention.
            var site = new LatLon(Angle.FromDms("38:55:17"), Angle.FromDms("-77:03:56"));
            double jd = AstroTime.JulianDay(1987, 4, 10, 19, 21, 0);
            var venus = new RaDec(Angle.FromHms("23:09:16.641"), Angle.FromDms("-6:43:11.61"));

            var haDec = venus.ToHaDec(site, jd);
            // Only two decimals are required for the hour angle and alt-az, while the inverse
            // conversion on the lines after must reproduce the input RA and Dec to six.
            Assert.Equal(64.352133, haDec.Ha.Degs, 2);
            var altAz = venus.ToAltAz(site, jd);
            Assert.Equal(15.1249, altAz.Alt.Degs, 2);
            // The reference azimuth is measured from south, so 180 is added to compare with the
            // north-based azimuth AltAz gives.
            Assert.Equal(68.0337 + 180, altAz.Az.Degs, 2);

            var back = altAz.ToRaDec(site, jd);
            Assert.Equal(venus.Ra.Degs, back.Ra.Degs, 6);
            Assert.Equal(venus.Dec.Degs, back.Dec.Degs, 6);
            // ToHaDec from an AltAz takes no date, and its hour angle is wrapped to 0..360 before
            // comparing because it may come back in another range.
            Assert.Equal(haDec.Ha.Degs, altAz.ToHaDec(site).Ha.RerangeDegs(0, 360).Degs, 6);
            Assert.True(AltAz.FromDegs(-1, 0).IsBelowHorizon);
            // The horizon point at azimuth 0 and the zenith are 90 degrees apart.
            Assert.Equal(90.0, AltAz.FromDegs(0, 0).DistanceTo(AltAz.FromDegs(90, 0)).Degs, 9);
            Assert.Equal(-118.24703, Sites.ZenbeTro.Longitude.Degs, 9);
        }

        [Fact]
        public void HourAngleAtAltitudeAndObjectsThatNeverGetThere()
        {
            var lat = Angle.FromDegs(40);
            // At latitude 0 an object on the equator reaches altitude 0 six hours from the
            // meridian.
            Assert.Equal(6.0, AstroUtil.AltDecToHa(Angle.FromDegs(0), Angle.FromDegs(0), Angle.FromDegs(0)).Hours, 9);
            // At latitude 40, declination -80 peaks at 90 - |40 - (-80)| = -30 degrees, so it
            // never reaches the horizon; the result -1 marks that case.
            Assert.Equal(-1.0, AstroUtil.AltDecToHa(Angle.FromDegs(0), Angle.FromDegs(-80), lat).Hours, 9);
            // Declination 80 never drops below 40 + 80 - 90 = 30 degrees, so it never sets; 13
            // hours marks an object that stays above the altitude.
            Assert.Equal(13.0, AstroUtil.AltDecToHa(Angle.FromDegs(0), Angle.FromDegs(80), lat).Hours, 9);
        }

        // Meeus example 21.b: theta Persei (with its proper motion to the date) precessed from
        // J2000 to JD 2462088.69.
        [Fact]
        public void PrecessionMatchesTheWorkedExample()
        {
            double ra0 = ToRads(41.054063), dec0 = ToRads(49.227750);
            double ra, dec;
            // ACT.Precess and SiTechPrecess both take and return radians but order their arguments
            // differently; SiTechPrecess is held to three decimals, one fewer than ACT.
            ACT.Precess(2451545.0, 2462088.69, ra0, dec0, out ra, out dec);
            Assert.Equal(41.547214, ra * 180 / Math.PI, 4);
            Assert.Equal(49.348483, dec * 180 / Math.PI, 4);

            SiTechPrecess.Precess(ra0, dec0, out ra, out dec, 2451545.0, 2462088.69);
            Assert.Equal(41.547214, ra * 180 / Math.PI, 3);
            Assert.Equal(49.348483, dec * 180 / Math.PI, 3);

            var star = RaDec.FromRads(ra0, dec0);
            // The apparent place sits about 0.013 degrees past the precession-only RA asserted
            // above, so J2000ToJD adds more than precession. Converting back must recover the
            // J2000 mean place to four decimals and set Equinox to 2000.
            var apparent = star.J2000ToJD(2462088.69);
            Assert.Equal(41.5599, apparent.Ra.Degs, 2);
            var mean = apparent.JDToJ2000(2462088.69);
            Assert.Equal(41.054063, mean.Ra.Degs, 4);
            Assert.Equal(49.227750, mean.Dec.Degs, 4);
            Assert.Equal(2000.0, mean.Equinox);
        }

        [Fact]
        public void RefractionFollowsBennett()
        {
            // RefractDeltaAlt returns degrees, hence the arcminute values divided by 60.
            Assert.Equal(5.33155 / 60, Refraction.RefractDeltaAlt(10, 1010, 10), 6);
            Assert.Equal(34.4568 / 60, Refraction.RefractDeltaAlt(0, 1010, 10), 5);
            // Halving the second argument from 1010 to 505 halves the correction, so the result
            // scales linearly with that argument.
            Assert.Equal(0.5 * 5.33155 / 60, Refraction.RefractDeltaAlt(10, 505, 10), 6);
        }

        // Meeus example 25.a: 1992 October 13.0.
        [Fact]
        public void SunPosition()
        {
            var sun = new Sun();
            var raDec = sun.GetRaDec(2448908.5);
            Assert.Equal(198.38083, raDec.Ra.Degs, 2);
            Assert.Equal(-7.78507, raDec.Dec.Degs, 2);
            var rect = sun.GetRect(2448908.5);
            // GetRect's length, rounded to whole kilometres, equals Sun.AstronomicalUnitKm, and
            // its direction must match the RA.
            Assert.Equal(Sun.AstronomicalUnitKm, rect.Length, 0);
            // RA 198.38 degrees lies in the third quadrant, where Atan2 returns about -161.62
            // degrees, so 2π is added before comparing.
            Assert.Equal(raDec.Ra.Rads, Math.Atan2(rect.Y, rect.X) + 2 * Math.PI, 9);
            Assert.Equal(23.4393, Obliquity.MeanObliquity(2451545.0).Degs, 4);
        }

        [Fact]
        public void TemperatureAndVectors()
        {
            Assert.Equal(212.0, Temperature.FromCelsius(100).Fahrenheit, 9);
            Assert.Equal(-40.0, Temperature.FromFahrenheit(-40).Celsius, 9);
            // 32 °F is 0 °C, so 1 °C must compare greater; the operators compare the temperature
            // itself, not the raw numbers on different scales.
            Assert.True(Temperature.FromCelsius(1) > Temperature.FromFahrenheit(32));
            Assert.Equal(30.0, (Temperature.FromCelsius(10) + Temperature.FromCelsius(20)).Celsius, 9);

            var x = new Vector3(1, 0, 0);
            var y = new Vector3(0, 1, 0);
            var z = x.CrossProduct(y);
            Assert.Equal(1.0, z.Z);
            Assert.Equal(0.0, x.DotProduct(y));
            // The normal is not unit length, yet the expected (1, 1, 0) is what v - 2(v·n)n/|n|²
            // gives: v·n = -2 and |n|² = 4, so the result is v + n.
            var reflected = new Vector3(1, -1, 0).Reflect(new Vector3(0, 2, 0));
            Assert.Equal(1.0, reflected.X, 12);
            Assert.Equal(1.0, reflected.Y, 12);
            // Subtracting the default vector leaves (4, 3, 0), whose length is 5.
            Assert.Equal(5.0, Vector3.Subtract(new Vector3(4, 3, 0), new Vector3()).Length, 12);
        }

        [Fact]
        public void NamedStarsLoadByHrNumber()
        {
            // Load fills HrDesignationToStar, so it must run before the lookup; the key is the HR
            // number and the J2000 RA is stored in radians.
            StarNames.Load();
            var sirius = StarNames.HrDesignationToStar[2491];
            Assert.Equal("Sirius", sirius.Name);
            Assert.Equal(101.287155, sirius.Ra2000Rads * 180 / Math.PI, 6);
            Assert.Equal(-1.44, sirius.Magnitude);
        }

        private static double ToRads(double degs)
        {
            return degs * Math.PI / 180.0;
        }
    }

    public class LocalHorizonTests
    {
        [Fact]
        public void SetsClampsWrapsAndSaves()
        {
            var horizon = new LocalHorizon();
            int updates = 0;
            horizon.HorizonUpdated += () => updates++;
            // Azimuth -20 wraps to 340, azimuth 359.6 rounds to the slot for 0, and altitude 120
            // is clamped to 90; each call raises HorizonUpdated once.
            horizon.SetAltitudeDegs(-20, 12.5);
            horizon.SetAltitudeDegs(359.6, 120);
            Assert.Equal(12.5, horizon.GetAltitudeDegs(340));
            Assert.Equal(90.0, horizon.GetAltitudeDegs(0));
            Assert.Equal(2, updates);

            // While UseHorizonUpdatedEvent is false the two changes raise nothing; switching it
            // back on raises a single event for them.
            horizon.UseHorizonUpdatedEvent = false;
            horizon.SetAltitudeDegs(10, 5);
            horizon.SetAltitudeDegs(11, 5);
            Assert.Equal(2, updates);
            horizon.UseHorizonUpdatedEvent = true;
            Assert.Equal(3, updates);

            // CopyToBackup keeps one copy that survives Clear and is restored by CopyFromBackup.
            horizon.CopyToBackup();
            horizon.Clear();
            Assert.Equal(0.0, horizon.GetAltitudeDegs(340));
            horizon.CopyFromBackup();
            Assert.Equal(12.5, horizon.GetAltitudeDegs(340));

            var path = Path.GetTempFileName();
            var culture = Thread.CurrentThread.CurrentCulture;
            // Under de-DE the decimal separator is a comma, yet the file must still hold one line
            // per whole degree and reopen to 12.5. Save and Open therefore do not follow the
            // current culture, and the culture is restored in finally so other tests are
            // unaffected.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                horizon.Save(path);
                Assert.Equal(360, File.ReadAllLines(path).Length);
                var reopened = new LocalHorizon();
                reopened.Open(path);
                Assert.Equal(12.5, reopened.GetAltitudeDegs(340));
                Assert.Equal(5.0, reopened.GetAltitudeDegs(11));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            File.Delete(path);
        }

        [Fact]
        public void AFailedOpenLeavesTheHorizonUnchanged()
        {
            var horizon = new LocalHorizon();
            horizon.SetAltitudeDegs(100, 30);
            double shown = 0;
            horizon.HorizonUpdated += () => shown = horizon.GetAltitudeDegs(100);
            var path = Path.GetTempFileName();
            // Azimuth 360 is rejected in a file even though SetAltitudeDegs wraps it.
            File.WriteAllLines(path, new[] { "5,10", "360,10" });
            Assert.Throws<FormatException>(() => horizon.Open(path));
            // Altitude 95 is rejected by Open, though SetAltitudeDegs would clamp it.
            File.WriteAllLines(path, new[] { "5,10", "6,95" });
            Assert.Throws<FormatException>(() => horizon.Open(path));
            // A semicolon is not accepted as the separator.
            File.WriteAllLines(path, new[] { "5;10" });
            Assert.Throws<FormatException>(() => horizon.Open(path));
            // Each bad file began with a valid line, and none of it was applied: azimuth 100 keeps
            // 30 and azimuth 5 stays 0. shown starts at 0, so its value of 30 means HorizonUpdated
            // did fire, and the handler saw only unchanged data.
            Assert.Equal(30.0, horizon.GetAltitudeDegs(100));
            Assert.Equal(30.0, shown);
            Assert.Equal(0.0, horizon.GetAltitudeDegs(5));
            File.Delete(path);
        }
    }

    public class HorizonEditorTests
    {
        /// <summary>
        /// OnMouseDown, OnMouseMove and OnMouseUp are protected on Control, so they are invoked
        /// through reflection with a left-button event at the given point.
        /// </summary>
        private static void Mouse(Control control, string method, int x, int y)
        {
            var args = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { args });
        }

        [Theory]
        [InlineData(HorizonDrawMode.Freehand)]
        [InlineData(HorizonDrawMode.Lines)]
        public void DragDrawsTheHorizonAndPaints(HorizonDrawMode mode)
        {
            using (var form = new Form { ClientSize = new Size(500, 300) })
            {
                var editor = new ucHorizonEditor { Dock = DockStyle.Fill, DrawMode = mode };
                form.Controls.Add(editor);
                // Showing the form and pumping messages lets the control lay out, so DrawAreaRect
                // has its final size.
                form.Show();
                Application.DoEvents();

                var rect = editor.DrawAreaRect;
                // Azimuth -20..380 across the width; altitude 45 is half way up.
                int XOf(double az) => rect.X + (int)Math.Round(rect.Width * (az + 20) / 400.0);
                int yHalf = rect.Y + rect.Height / 2;
                // A drag at mid height from azimuth 90 through 135 to 180 should set 45 degrees
                // along that span in both draw modes.
                Mouse(editor, "OnMouseDown", XOf(90), yHalf);
                Mouse(editor, "OnMouseMove", XOf(135), yHalf);
                Mouse(editor, "OnMouseMove", XOf(180), yHalf);
                Mouse(editor, "OnMouseUp", XOf(180), yHalf);

                Assert.InRange(editor.LocalHorizon.GetAltitudeDegs(120), 44, 46);
                Assert.InRange(editor.LocalHorizon.GetAltitudeDegs(170), 44, 46);
                // Azimuth 60 lies outside the drag and keeps 0.
                Assert.Equal(0.0, editor.LocalHorizon.GetAltitudeDegs(60));

                using (var bitmap = new Bitmap(editor.Width, editor.Height))
                {
                    // DrawToBitmap renders the control off screen. Near the bottom under the drawn
                    // span the pixel must be Brown, while a third of the way down at azimuth 45,
                    // where the horizon is 0, it must not be.
                    editor.DrawToBitmap(bitmap, new Rectangle(0, 0, editor.Width, editor.Height));
                    var filled = bitmap.GetPixel(XOf(135), rect.Bottom - 5);
                    var empty = bitmap.GetPixel(XOf(45), rect.Y + rect.Height / 3);
                    Assert.Equal(Color.Brown.ToArgb(), filled.ToArgb());
                    Assert.NotEqual(Color.Brown.ToArgb(), empty.ToArgb());
                }
            }
        }
    }
}
