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
            var sat = new Satellite(Name + "\r\n" + Line1 + "\r\n" + Line2 + "\r\n");
            Assert.Equal(Name, sat.Name);
            Assert.Equal(25544, sat.Tle.norad_number);
            Assert.Equal('U', sat.Tle.classification);
            Assert.Equal("98067A", sat.Tle.intl_desig);
            Assert.Equal(292, sat.Tle.bulletin_number);
            Assert.Equal(56353, sat.Tle.revolution_number);
            Assert.Equal(2454730.01782528, sat.Tle.epoch, 7);
            Assert.Equal(51.6416, sat.Tle.xincl * 180 / Math.PI, 9);
            Assert.Equal(0.0006703, sat.Tle.eo, 12);
            Assert.Equal(-0.11606e-4, sat.Tle.bstar, 12);
            Assert.Equal(1 / 15.72125391, sat.Tle.DaysPerRev, 9);
            Assert.InRange(sat.Tle.DistanceMeanFromEarth, 6720, 6740);
            Assert.False(sat.Tle.IsDeep);
        }

        [Fact]
        public void ChecksumAndParseErrorsThrow()
        {
            var badLine1 = Line1.Substring(0, 68) + "8";
            var badLine2 = Line2.Substring(0, 68) + "0";
            var x = Assert.Throws<ArgumentException>(() => new Satellite(Name, badLine1, Line2));
            Assert.Equal("Checksum error in TLE data; code = 1", x.Message);
            x = Assert.Throws<ArgumentException>(() => new Satellite(Name, badLine1, badLine2));
            Assert.Equal("Checksum error in TLE data; code = 3", x.Message);
            x = Assert.Throws<ArgumentException>(() => new Satellite(Name, "1 garbage", Line2));
            Assert.Equal("Unable to parse TLE data", x.Message);
            Assert.Throws<ArgumentException>(() => new Satellite(Name + "\n" + Line1));
        }

        [Fact]
        public void PositionMatchesAnIndependentSgp4()
        {
            var sat = new Satellite(Name, Line1, Line2);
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
        public void RatesAndEarthShadow()
        {
            var sat = new Satellite(Name, Line1, Line2);
            sat.RefreshRates(Sites.ZenbeTro, 100, Jd);
            Assert.InRange(sat.RaRateArcsecPerSec, 159.55 - 1, 159.55 + 1);
            Assert.InRange(sat.DecRateArcsecPerSec, -35.22 - 1, -35.22 + 1);

            var sun = new Sun();
            sat.RefreshPosition(Sites.ZenbeTro, 100, Jd);
            Assert.True(sat.IsSunlit(sun.GetRect(Jd)));
            sat.RefreshPosition(Sites.ZenbeTro, 100, Jd + 0.025);
            Assert.False(sat.IsSunlit(sun.GetRect(Jd + 0.025)));
        }

        [Fact]
        public void ReadsListsOfSatellites()
        {
            var text = Name + "\n" + Line1 + "\n" + Line2 + "\nCOPY\n" + Line1 + "\n" + Line2 + "\nINCOMPLETE\n";
            var sats = Satellite.ListFromTleString(text);
            Assert.Equal(2, sats.Count);
            Assert.Equal("COPY", sats[1].Name);

            var path = Path.GetTempFileName();
            File.WriteAllText(path, text.Replace("\n", "\r\n"));
            Assert.Equal(2, Satellite.ListFromTleFile(path).Count);
            File.WriteAllText(path, text + "BROKEN\n1 x\n2 y\n");
            var x = Assert.Throws<ArgumentException>(() => Satellite.ListFromTleFile(path));
            Assert.StartsWith("Error parsing TLE starting on line 7:", x.Message);
            File.Delete(path);
        }
    }
}
