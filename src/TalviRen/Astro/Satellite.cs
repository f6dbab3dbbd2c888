/*
 * Builds a satellite from a name line and two element lines, then reports its position, angular
 * rates and sunlight state at a given Julian day. Both constructors go through InitSatellite,
 * which creates the SatOrbits helper and parses the element lines into _tle; RefreshPosition and
 * RefreshRates later pass that stored element set back to the helper. RefreshPosition has to run
 * before IsSunlit, because IsSunlit reads EarthToSatelliteVector and only RefreshPosition sets it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TalviRen.Maths;

namespace TalviRen.Astro
{
    public class Satellite
    {
        public Satellite(string tleText)
        {
            // Splits on '\n' only, so a '\r' from CRLF text stays at each line end; only the first
            // three pieces are used and any later ones are ignored.
            string[] lines = tleText.Split('\n');
            if (lines.Length < 3)
            {
                throw new ArgumentException("TLE text must have at least 3 lines");
            }
            InitSatellite(lines[0], lines[1], lines[2]);
        }

        public Satellite(string line1, string line2, string line3)
        {
            InitSatellite(line1, line2, line3);
        }

        private void InitSatellite(string line1, string line2, string line3)
        {
            _satOrbits = new SatOrbits();
            
            Name = line1.Trim();

            // A negative code means the lines could not be parsed, 1 to 3 are checksum errors, any
            // other nonzero code is unrecognized, and only 0 lets construction finish.
            int err = SatOrbits.TLEStrings.parse_elements(line2, line3, ref _tle);
            if (err < 0)
            {
                throw new ArgumentException("Unable to parse TLE data");
            }
            else if (1 <= err && err <= 3)
            {
                throw new ArgumentException("Checksum error in TLE data; code = " + err);
            }
            else if (err != 0)
            {
                throw new ArgumentException("Unrecognized error parsing TLE data; code = " + err);
            }
        }

        /// <param name="heightMeters">Up is positive.</param>
        public void RefreshPosition(LatLon site, double heightMeters, double jd)
        {
            int option = 1;
            double raRad = 0;
            double decRad = 0;
            double dist = 0;
            // GetPosition returns the mean height in km and writes RA and Dec in radians and the
            // distance through the ref arguments; RefreshRates passes the same option value.
            MeanHeightKm = _satOrbits.GetPosition(option, _tle, site.Latitude.Degs, site.Longitude.Degs,
                                                 heightMeters, jd, ref raRad, ref decRad, ref dist);
            // The two-angle RaDec constructor labels the result J2000, and ToAltAz uses the site's
            // LMST at the same jd.
            RaDec = new RaDec(Angle.FromRads(raRad), Angle.FromRads(decRad));
            AltAz = RaDec.ToAltAz(site, jd);

            EarthToSatelliteVector = new Vector3(_satOrbits.CurPos[0], _satOrbits.CurPos[1], _satOrbits.CurPos[2]);
            DistanceKm = dist;
        }

        /// <param name="heightMeters">Up is positive.</param>
        public void RefreshRates(LatLon site, double heightMeters, double jd)
        {
            double raRadTrue = 0;
            double decRadTrue = 0;
            double dist = 0;
            double raRadTrue2 = 0;
            double decRadTrue2 = 0;
            double dist2 = 0;

            // One second as a fraction of a day, 1/86400 ≈ 1.157e-5, so the two positions below
            // are one second apart and their differences are per-second rates.
            const double oneSecInJD = 1.0/(24.0*60.0*60.0);

            int option = 1;

            // Get the position at the current time.
            _satOrbits.GetPosition(option, _tle, site.Latitude.Degs, site.Longitude.Degs, heightMeters, jd, ref raRadTrue, ref decRadTrue, ref dist);

            // Get the position one second later.
            _satOrbits.GetPosition(option, _tle, site.Latitude.Degs, site.Longitude.Degs, heightMeters, jd + oneSecInJD, ref raRadTrue2, ref decRadTrue2, ref dist2);

            // The RA step is wrapped into -180..180 degrees before scaling by 3600, so a step
            // across RA 0, e.g. 359.9999° to 0.0001° (raw -359.9998°), counts as +0.0002°, i.e.
            // 0.72 arcsec per second.
            RaRateArcsecPerSec = MathUtil.Rerange(MathUtil.RadsToDegs(raRadTrue2 - raRadTrue), -180, 180)*60*60;


            DecRateArcsecPerSec = MathUtil.RadsToDegs(decRadTrue2 - decRadTrue)*60*60;
        }

        public tle_t Tle
        {
            get { return _tle; }
        }

        public double RaRateArcsecPerSec { get; private set; }

        public double DecRateArcsecPerSec { get; private set; }

        /// <summary>
        /// Finds the point on the sun-to-satellite line nearest Earth's centre, at fraction u of
        /// the way from the sun to the satellite; sun and EarthToSatelliteVector must share one
        /// frame and be in km to match the Earth radius below.
        /// </summary>
        public bool IsSunlit(Vector3 sun)
        {
            // http://www.celestrak.com/columns/v02n12/
            // P = distance between the Earth and Satellite
            // S = distance between the Earth and Sun

            Vector3 earth = new Vector3(0, 0, 0);
            // Vector from Sun to satellite.
            Vector3 v = Vector3.Subtract(EarthToSatelliteVector, sun);
            // Vector from Sun to Earth (master).
            Vector3 m = Vector3.Subtract(earth, sun);
            // Project master onto Sun->satellite vector.
            double mDotV = m.DotProduct(v);
            double lengthSquared = v.LengthSquared;
            // A sun and satellite at the same point give no line to project onto, so this returns
            // false instead of dividing by zero.
            if (lengthSquared == 0)
            {
                return false;
            }
            double u = mDotV/lengthSquared;

            Vector3 mPrime = Vector3.Scale(v, u);

            Vector3 mOutProj = Vector3.Add(sun, mPrime);

            // Component of master that is out of shadow projection.
            Vector3 mOut = Vector3.Subtract(mOutProj, earth);

            U = u;

            IntersectDistance = mOut.Length;

            // Earth radius in km.
            const double re = 6378.1;
            // Sunlit when Earth's nearest point lies beyond the satellite (u > 1) or the line
            // passes farther than Earth's radius from the centre; with u = 0.5, a nearest distance
            // of 3000 km means shadow and 7000 km means sunlit.
            if (u > 1.0 || mOut.LengthSquared > re*re)
            {
                return true;
            }

            // Satellite is in shadow.
            return false;
        }

        public double MeanHeightKm { get; private set; }

        public double DistanceKm { get; private set; }

        public double U = 0;

        public double IntersectDistance = 0;

        public RaDec RaDec { get; private set; }

        public AltAz AltAz { get; private set; }

        public Vector3 EarthToSatelliteVector { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// Reads three lines per satellite and stops at the first group with a missing line, so one
        /// or two trailing lines are dropped without error; a blank line counts as a line and
        /// shifts the grouping.
        /// </summary>
        public static List<Satellite> ListFromTleString(string tleLines)
        {
            List<Satellite> sats = new List<Satellite>();

            int i = 1;
            using (StringReader sr = new StringReader(tleLines))
            {
                while (true)
                {
                    // Name
                    string line1 = sr.ReadLine();
                    // TLE line 1
                    string line2 = sr.ReadLine();
                    // TLE line 2
                    string line3 = sr.ReadLine();
                    if (line1 == null || line2 == null || line3 == null)
                    {
                        break;
                    }
                    try
                    {
                        Satellite sat = new Satellite(line1, line2, line3);
                        sats.Add(sat);
                    }
                    catch (Exception ex)
                    {
                        // i is the 1-based first line of the failing group (1, 4, 7, ...), and the
                        // inner exception is kept as the cause.
                        throw new ArgumentException("Error parsing TLE starting on line " + i + ": " + ex.Message,
                                                     ex);
                    }
                    i += 3;
                }
            }

            return sats;
        }

        public static List<Satellite> ListFromTleFile(string filePath)
        {
            return ListFromTleString(File.ReadAllText(filePath));
        }

        private tle_t _tle;
        private SatOrbits _satOrbits;
    }
}
