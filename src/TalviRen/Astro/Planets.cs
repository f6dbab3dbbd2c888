/*
 * Gives the RA, Dec and distance of the Sun, the Moon and the planets for one observer and one
 * Julian day. The constructor reads the element table once into _elements. CalculateAllPositions
 * takes Earth's heliocentric vector and subtracts it from each other body's; the Sun's vector is
 * simply Earth's negated. It adds the Moon from its own series and hands each geocentric ecliptic
 * vector to Topocentric, which turns it equatorial and removes the observer's offset. Every result
 * goes into the single All collection, which is overwritten in place on each call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using TalviRen.Maths;

namespace TalviRen.Astro
{
    /// <summary>
    /// Low-precision (arcminute) ephemeris of the Sun, Moon and planets for an observer. The
    /// planets come from mean orbital elements; "EMBEDDED_RESOURCE" names the element table built
    /// into this assembly, and any other source is read as a file of the same layout. The Moon
    /// uses the principal terms of its longitude, latitude and parallax.
    /// </summary>
    public class Planets
    {
        /// <summary>
        /// Position of one body: J2000 RA and Dec in radians, distance in AU.
        /// </summary>
        public class PlanetData
        {
            /// <summary>
            /// Set by Topocentric: RA runs from 0 to 2π and Dec from -π/2 to π/2. Distance is
            /// measured from the observer, not from the Earth's centre.
            /// </summary>
            public double RA;
            public double Dec;
            public double Distance;
        }

        /// <summary>
        /// Filled by CalculateAllPositions and overwritten on the next call. Earth is never stored,
        /// so Get(PlanetNames.Earth) throws KeyNotFoundException, as does any Get before the first
        /// calculation.
        /// </summary>
        public class PlanetCollection
        {
            private readonly Dictionary<PlanetNames, PlanetData> _data = new Dictionary<PlanetNames, PlanetData>();

            public PlanetData Get(PlanetNames planet)
            {
                return _data[planet];
            }

            internal void Set(PlanetNames planet, PlanetData data)
            {
                _data[planet] = data;
            }
        }

        public static Dictionary<PlanetNames, double> DiameterKm = new Dictionary<PlanetNames, double>
        {
            { PlanetNames.Sun, 1392700 },
            { PlanetNames.Mercury, 4879 },
            { PlanetNames.Venus, 12104 },
            { PlanetNames.Earth, 12742 },
            { PlanetNames.Mars, 6779 },
            { PlanetNames.Jupiter, 139820 },
            { PlanetNames.Saturn, 116460 },
            { PlanetNames.Uranus, 50724 },
            { PlanetNames.Neptune, 49244 },
            { PlanetNames.Pluto, 2377 },
            { PlanetNames.Moon, 3474.8 }
        };

        /// <summary>
        /// Serves two purposes: it turns the Moon's parallax into a distance, and it is the radius
        /// of the spherical Earth the observer stands on.
        /// </summary>
        private const double EarthRadiusKm = 6378.14;
        private const double J2000ObliquityDegs = 23.4392911;

        private readonly double _latRads;
        private readonly double _lonRads;
        private readonly double _elevationMeters;
        /// <summary>
        /// Holds twelve numbers per body, each element followed by its rate per Julian century, in
        /// the order Heliocentric reads them.
        /// </summary>
        private readonly Dictionary<PlanetNames, double[]> _elements = new Dictionary<PlanetNames, double[]>();

        public Planets(double latRads, double lonRads, double elevation, string ephemerisSource)
        {
            _latRads = latRads;
            _lonRads = lonRads;
            _elevationMeters = elevation;
            All = new PlanetCollection();

            TextReader reader;
            // The match is exact and case-sensitive; any other string is opened as a file path. If
            // the resource is missing, GetManifestResourceStream returns null and the StreamReader
            // constructor then throws ArgumentNullException.
            if (ephemerisSource == "EMBEDDED_RESOURCE")
            {
                reader = new StreamReader(typeof(Planets).Assembly.GetManifestResourceStream("TalviRen.Astro.PlanetElements.txt"));
            }
            else
            {
                reader = new StreamReader(ephemerisSource);
            }
            using (reader)
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // Fields are split on runs of spaces or tabs. A row needs a name and at least
                    // twelve numbers. Shorter rows, and rows whose first field starts with #, are
                    // skipped; fields after the thirteenth are ignored.
                    var parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length < 13 || parts[0].StartsWith("#"))
                    {
                        continue;
                    }
                    var values = new double[12];
                    for (int i = 0; i < 12; i++)
                    {
                        // Invariant culture keeps '.' as the decimal point on every locale. A
                        // field that is not a number throws FormatException out of the
                        // constructor.
                        values[i] = double.Parse(parts[i + 1], CultureInfo.InvariantCulture);
                    }
                    // The name must spell a PlanetNames member exactly, or Enum.Parse throws
                    // ArgumentException. A body listed twice keeps its last row.
                    _elements[(PlanetNames)Enum.Parse(typeof(PlanetNames), parts[0])] = values;
                }
            }
        }

        /// <summary>
        /// Results of the last CalculateAllPositions.
        /// </summary>
        public PlanetCollection All { get; private set; }

        public void CalculateAllPositions(double jd)
        {
            // The table must have an Earth row, or this throws KeyNotFoundException. Negating
            // Earth's heliocentric vector gives the Sun's geocentric one.
            double[] earth = Heliocentric(_elements[PlanetNames.Earth], jd);
            // Computed once here and shared by every body in this call.
            double[] observer = ObserverOffsetAU(jd);

            All.Set(PlanetNames.Sun, Topocentric(new[] { -earth[0], -earth[1], -earth[2] }, observer));
            // A Sun row in the table would overwrite the entry made just above. The Moon is set
            // after the loop, so its series result is always the one kept.
            foreach (var planet in _elements.Keys)
            {
                if (planet == PlanetNames.Earth)
                {
                    continue;
                }
                double[] helio = Heliocentric(_elements[planet], jd);
                All.Set(planet, Topocentric(new[] { helio[0] - earth[0], helio[1] - earth[1], helio[2] - earth[2] }, observer));
            }
            All.Set(PlanetNames.Moon, Topocentric(MoonGeocentric(jd), observer));
        }

        /// <summary>
        /// Heliocentric ecliptic J2000 position (AU) from the mean elements.
        /// </summary>
        private static double[] Heliocentric(double[] el, double jd)
        {
            // Counts Julian centuries from J2000.0: jd 2451545.0 gives 0, and 36525 days later
            // gives 1.
            double t = (jd - 2451545.0) / 36525.0;
            // The element order is a (AU), e, inclination, mean longitude, longitude of perihelion
            // and node, each as value then rate per century, with angles in degrees. Example:
            // el[0] = 1.0 and el[1] = 0.00001 at t = 1 give a = 1.00001.
            double a = el[0] + el[1] * t;
            double e = el[2] + el[3] * t;
            double incl = MathUtil.DegsToRads(el[4] + el[5] * t);
            double meanLon = el[6] + el[7] * t;
            double longPeri = el[8] + el[9] * t;
            double node = MathUtil.DegsToRads(el[10] + el[11] * t);
            // The argument of perihelion is the longitude of perihelion minus the node, both in
            // radians here.
            double argPeri = MathUtil.DegsToRads(longPeri) - node;
            // The mean anomaly is the mean longitude minus the longitude of perihelion. It is
            // reduced with Rerange(-180, 180) before conversion, so the Kepler start value stays
            // small however many revolutions have passed.
            double meanAnomaly = MathUtil.DegsToRads((meanLon - longPeri).Rerange(-180, 180));

            // Newton's method on E − e·sin E = M, starting from E = M and run a fixed 20 times
            // with no convergence test. With e = 0 the first correction is zero, so E stays equal
            // to M.
            double ecc = meanAnomaly;
            for (int i = 0; i < 20; i++)
            {
                ecc -= (ecc - e * Math.Sin(ecc) - meanAnomaly) / (1 - e * Math.Cos(ecc));
            }
            // Position in the orbit plane, with x toward perihelion; yp uses the semi-minor axis
            // a·√(1 − e²).
            double xp = a * (Math.Cos(ecc) - e);
            double yp = a * Math.Sqrt(1 - e * e) * Math.Sin(ecc);

            double cw = Math.Cos(argPeri), sw = Math.Sin(argPeri);
            double cn = Math.Cos(node), sn = Math.Sin(node);
            double ci = Math.Cos(incl), si = Math.Sin(incl);
            // Rotates the orbit-plane vector by the argument of perihelion, the inclination and
            // the node into ecliptic coordinates. The z row is scaled by sin of the inclination,
            // so a zero-inclination orbit stays in the ecliptic.
            return new[]
            {
                (cw * cn - sw * sn * ci) * xp + (-sw * cn - cw * sn * ci) * yp,
                (cw * sn + sw * cn * ci) * xp + (-sw * sn + cw * cn * ci) * yp,
                (sw * si) * xp + (cw * si) * yp
            };
        }

        /// <summary>
        /// Geocentric ecliptic position of the Moon (AU), with its ecliptic of date taken back to
        /// J2000 by the general precession in longitude.
        /// </summary>
        private static double[] MoonGeocentric(double jd)
        {
            double t = (jd - 2451545.0) / 36525.0;
            // In degrees: the mean longitude plus six periodic terms. The sum is never wrapped,
            // because it only feeds sine and cosine.
            double lon = 218.32 + 481267.881 * t
                + 6.29 * SinDeg(135.0 + 477198.87 * t) - 1.27 * SinDeg(259.3 - 413335.36 * t)
                + 0.66 * SinDeg(235.7 + 890534.22 * t) + 0.21 * SinDeg(269.9 + 954397.74 * t)
                - 0.19 * SinDeg(357.5 + 35999.05 * t) - 0.11 * SinDeg(186.5 + 966404.03 * t);
            double lat = 5.13 * SinDeg(93.3 + 483202.02 * t) + 0.28 * SinDeg(228.2 + 960400.89 * t)
                - 0.28 * SinDeg(318.3 + 6003.15 * t) - 0.17 * SinDeg(217.6 - 407332.21 * t);
            // Horizontal parallax in degrees: a constant 0.9508 plus four small cosine terms.
            double parallax = 0.9508 + 0.0518 * CosDeg(135.0 + 477198.87 * t) + 0.0095 * CosDeg(259.3 - 413335.38 * t)
                + 0.0078 * CosDeg(235.7 + 890534.22 * t) + 0.0028 * CosDeg(269.9 + 954397.70 * t);
            lon -= 1.396971 * t;

            // The distance is the Earth's radius divided by the sine of the parallax. For 0.9508
            // degrees: 6378.14 / sin(0.016594 rad) ≈ 384,400 km, which is then divided by
            // KilometersPerAU.
            double distAU = EarthRadiusKm / Math.Sin(MathUtil.DegsToRads(parallax)) / Conversion.KilometersPerAU;
            double lonRads = MathUtil.DegsToRads(lon), latRads = MathUtil.DegsToRads(lat);
            return new[]
            {
                distAU * Math.Cos(latRads) * Math.Cos(lonRads),
                distAU * Math.Cos(latRads) * Math.Sin(lonRads),
                distAU * Math.Sin(latRads)
            };
        }

        /// <summary>
        /// The observer's place relative to the Earth's centre, equatorial, in AU.
        /// </summary>
        private double[] ObserverOffsetAU(double jd)
        {
            // The local mean sidereal time, in radians, is the observer's right ascension;
            // together with the latitude it places the site on a sphere.
            double lst = AstroTime.Lmst(jd, Angle.FromRads(_lonRads)).Rads;
            // The radius is the Earth's radius plus the elevation (metres / 1000) in km, expressed
            // in AU. The latitude is used as if it were geocentric.
            double r = (EarthRadiusKm + _elevationMeters / 1000.0) / Conversion.KilometersPerAU;
            return new[]
            {
                r * Math.Cos(_latRads) * Math.Cos(lst),
                r * Math.Cos(_latRads) * Math.Sin(lst),
                r * Math.Sin(_latRads)
            };
        }

        private static PlanetData Topocentric(double[] ecliptic, double[] observer)
        {
            // Rotates the ecliptic vector about x by the J2000 obliquity into the equatorial
            // frame, then subtracts the observer offset, which is already equatorial. Both frames
            // share the x axis, so x needs no rotation.
            double eps = MathUtil.DegsToRads(J2000ObliquityDegs);
            double x = ecliptic[0] - observer[0];
            double y = ecliptic[1] * Math.Cos(eps) - ecliptic[2] * Math.Sin(eps) - observer[1];
            double z = ecliptic[1] * Math.Sin(eps) + ecliptic[2] * Math.Cos(eps) - observer[2];
            double distance = Math.Sqrt(x * x + y * y + z * z);
            // Atan2 gives −π to π, which Rerange moves into 0 to 2π. Dec is the arcsine of z over
            // the distance just computed.
            return new PlanetData
            {
                RA = Math.Atan2(y, x).Rerange(0, 2 * Math.PI),
                Dec = Math.Asin(z / distance),
                Distance = distance
            };
        }

        private static double SinDeg(double degs)
        {
            return Math.Sin(MathUtil.DegsToRads(degs));
        }

        private static double CosDeg(double degs)
        {
            return Math.Cos(MathUtil.DegsToRads(degs));
        }
    }
}
