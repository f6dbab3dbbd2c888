/*
 * Parses two-line element sets into Satellite objects and checks SGP4 propagation against
 * reference numbers. It covers a near-Earth orbit, three deep-space ones, angular rates, Earth
 * shadow and the readers that split text or files into several satellites. Position tests call
 * RefreshPosition or RefreshRates with the same site arguments and a Julian day, then read the
 * geocentric vector and topocentric RA/Dec left on the object.
 */
using System;
using System.IO;
using TalviRen.Astro;
using Xunit;

namespace TalviRen.Tests
{
    public class SatelliteTests
    {
        private const string Name = "ISS (ZARYA)";
        private const string Line1 = "1 25544U 98067A   08264.51782528 -.00002182  00000-0 -11606-4 0  2927";
        private const string Line2 = "2 25544  51.6416 247.4627 0006703 130.5360 325.0288 15.72125391563537";

        // Expected values from an independent SGP4 (Debian's python3-sgp4, WGS-72) with the same
        // site geometry, 2008-10-10 12:00 UT.
        private const double Jd = 2454755.0;

        [Fact]
        public void ParsesATleIntoASatellite()
        {
            // Name and both element lines in one string with CRLF endings and a trailing newline.
            var sat = new Satellite(Name + "\r\n" + Line1 + "\r\n" + Line2 + "\r\n");
            Assert.Equal(Name, sat.Name);
            Assert.Equal(25544, sat.Tle.norad_number);
            Assert.Equal('U', sat.Tle.classification);
            Assert.Equal("98067A", sat.Tle.intl_desig);
            // The last digit of each element line is a checksum, so the element-set field 2927
            // gives 292 and the revolution field 563537 gives 56353.
            Assert.Equal(292, sat.Tle.bulletin_number);
            Assert.Equal(56353, sat.Tle.revolution_number);
            Assert.Equal(2454730.01782528, sat.Tle.epoch, 7);
            Assert.Equal(51.6416, sat.Tle.xincl * 180 / Math.PI, 9);
            // Eccentricity and B* carry an implied leading decimal point; B*'s '-11606-4' also has
            // an exponent, giving -0.11606e-4.
            Assert.Equal(0.0006703, sat.Tle.eo, 12);
            Assert.Equal(-0.11606e-4, sat.Tle.bstar, 12);
            // Reciprocal of 15.7213 revolutions per day: about 0.0636 day, roughly 91.6 minutes.
            Assert.Equal(1 / 15.72125391, sat.Tle.DaysPerRev, 9);
            // Mean distance from Earth's centre in km; less about 6378 km of Earth radius, this is
            // the 340 to 360 km height checked later.
            Assert.InRange(sat.Tle.DistanceMeanFromEarth, 6720, 6740);
            // A 91.6-minute period is well under SGP4's 225-minute deep-space threshold.
            Assert.False(sat.Tle.IsDeep);
        }

        [Fact]
        public void ChecksumAndParseErrorsThrow()
        {
            // Replacing the final checksum digit with a different one makes that line fail its
            // check.
            var badLine1 = Line1.Substring(0, 68) + "8";
            var badLine2 = Line2.Substring(0, 68) + "0";
            // Code 1 when only the first line fails, 3 when both do.
            var x = Assert.Throws<ArgumentException>(() => new Satellite(Name, badLine1, Line2));
            Assert.Equal("Checksum error in TLE data; code = 1", x.Message);
            x = Assert.Throws<ArgumentException>(() => new Satellite(Name, badLine1, badLine2));
            Assert.Equal("Checksum error in TLE data; code = 3", x.Message);
            // A line too short to parse is reported as a parse error, not a checksum error.
            x = Assert.Throws<ArgumentException>(() => new Satellite(Name, "1 garbage", Line2));
            Assert.Equal("Unable to parse TLE data", x.Message);
            // A name with only one element line is rejected as well.
            Assert.Throws<ArgumentException>(() => new Satellite(Name + "\n" + Line1));
        }

        [Fact]
        public void PositionMatchesAnIndependentSgp4()
        {
            var sat = new Satellite(Name, Line1, Line2);
            // Positions are compared to the nearest km, angles within 0.03° and distance within 3
            // km.
            sat.RefreshPosition(Sites.ZenbeTro, 100, Jd);
            Assert.Equal(-3163.48, sat.EarthToSatelliteVector.X, 0);
            Assert.Equal(-2815.20, sat.EarthToSatelliteVector.Y, 0);
            Assert.Equal(5226.73, sat.EarthToSatelliteVector.Z, 0);
            Assert.InRange(sat.RaDec.Ra.Degs, 246.5223 - 0.03, 246.5223 + 0.03);
            Assert.InRange(sat.RaDec.Dec.Degs, 10.8414 - 0.03, 10.8414 + 0.03);
            Assert.InRange(sat.DistanceKm, 8996.63 - 3, 8996.63 + 3);
            Assert.InRange(sat.MeanHeightKm, 340, 360);
            Assert.True(sat.AltAz.IsBelowHorizon);
        }

        [Fact]
        public void DeepSpacePositionsMatchAnIndependentSgp4()
        {
            // A GPS satellite (12-hour, not resonant), a geostationary one near the equator (24-hour
            // resonance) and a Molniya (12-hour resonance), at their epochs and 5 and 30 days later.
            // Expected geocentric km and topocentric RA/Dec from the same independent SGP4 and site.
            var gps = new Satellite("NAVSTAR 53",
                "1 28129U 03058A   06175.57071136 -.00000104  00000-0  10000-3 0   459",
                "2 28129  54.7298 324.8098 0048506 266.2640  93.1663  2.00562768 18443");
            var geo = new Satellite("AMC-4",
                "1 25954U 99060A   04039.68057285 -.00000108  00000-0  00000-0 0  6847",
                "2 25954   0.0004 243.8136 0001765  15.5294  22.7134  1.00271289 15615");
            var molniya = new Satellite("MOLNIYA 2-14",
                "1 08195U 75081A   06176.33215444  .00000099  00000-0  11873-3 0   813",
                "2 08195  64.1586 279.0717 6877146 264.7651  20.2257  2.00491383225656");
            // Arguments: days after that satellite's own epoch, expected geocentric x, y, z in km,
            // then RA and Dec in degrees.
            AssertDeepPosition(gps, 0, 21707.46, -15318.62, 0.14, 317.00111, -8.95392);
            AssertDeepPosition(gps, 5, 22904.92, -12944.46, 3848.81, 322.79112, 0.81377);
            AssertDeepPosition(gps, 30, 18377.96, 3196.48, 19061.55, 2.48902, 48.43190);
            AssertDeepPosition(geo, 0, 8827.16, -41223.01, 3.63, 284.50678, -5.43278);
            AssertDeepPosition(geo, 5, 12330.13, -40314.40, 7.22, 289.42553, -5.42729);
            AssertDeepPosition(geo, 30, 27953.44, -31560.80, 28.90, 313.93490, -5.39431);
            AssertDeepPosition(molniya, 0, 2349.89, -14785.94, 0.02, 281.42363, -20.03223);
            AssertDeepPosition(molniya, 5, 4905.74, -17468.73, 4686.41, 288.19495, 5.10820);
            AssertDeepPosition(molniya, 30, 13224.25, -19429.06, 23117.38, 304.24684, 47.09426);
        }

        private static void AssertDeepPosition(Satellite sat, double days, double x, double y, double z, double raDegs, double decDegs)
        {
            // Each case must take the deep-space path, or it would not exercise that code.
            Assert.True(sat.Tle.IsDeep);
            sat.RefreshPosition(Sites.ZenbeTro, 100, sat.Tle.epoch + days);
            Assert.InRange(sat.EarthToSatelliteVector.X, x - 1, x + 1);
            Assert.InRange(sat.EarthToSatelliteVector.Y, y - 1, y + 1);
            Assert.InRange(sat.EarthToSatelliteVector.Z, z - 1, z + 1);
            // 3 arcsec in degrees, about 0.000833.
            const double arcsec3 = 3.0 / 3600.0;
            Assert.InRange(sat.RaDec.Ra.Degs, raDegs - arcsec3, raDegs + arcsec3);
            Assert.InRange(sat.RaDec.Dec.Degs, decDegs - arcsec3, decDegs + arcsec3);
        }

        [Fact]
        public void RatesAndEarthShadow()
        {
            var sat = new Satellite(Name, Line1, Line2);
            sat.RefreshRates(Sites.ZenbeTro, 100, Jd);
            Assert.InRange(sat.RaRateArcsecPerSec, 159.55 - 1, 159.55 + 1);
            Assert.InRange(sat.DecRateArcsecPerSec, -35.22 - 1, -35.22 + 1);

            var sun = new Sun();
            sat.RefreshPosition(Sites.ZenbeTro, 100, Jd);
            // 0.025 day is 36 minutes, about 0.39 of the 91.6-minute orbit, enough to move from
            // sunlight into shadow.
            Assert.True(sat.IsSunlit(sun.GetRect(Jd)));
            sat.RefreshPosition(Sites.ZenbeTro, 100, Jd + 0.025);
            Assert.False(sat.IsSunlit(sun.GetRect(Jd + 0.025)));
        }

        [Fact]
        public void ReadsListsOfSatellites()
        {
            // Two complete records, the second repeating the first under another name, then a name
            // with no element lines; the incomplete tail is dropped, not reported.
            var text = Name + "\n" + Line1 + "\n" + Line2 + "\nCOPY\n" + Line1 + "\n" + Line2 + "\nINCOMPLETE\n";
            var sats = Satellite.ListFromTleString(text);
            Assert.Equal(2, sats.Count);
            Assert.Equal("COPY", sats[1].Name);

            var path = Path.GetTempFileName();
            // CRLF line endings give the same two satellites.
            File.WriteAllText(path, text.Replace("\n", "\r\n"));
            Assert.Equal(2, Satellite.ListFromTleFile(path).Count);
            // Four more lines make the seventh line INCOMPLETE, BROKEN and '1 x' a full three-line
            // record that fails to parse. The error therefore points at the seventh line, counted
            // from one.
            File.WriteAllText(path, text + "BROKEN\n1 x\n2 y\n");
            var x = Assert.Throws<ArgumentException>(() => Satellite.ListFromTleFile(path));
            Assert.StartsWith("Error parsing TLE starting on line 7:", x.Message);
            File.Delete(path);
        }
    }
}
