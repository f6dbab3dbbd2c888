using TalviRen.Maths;

namespace TalviRen.Astro
{
    /// <summary>
    /// Right ascension and declination with the equinox they refer to; every constructor and
    /// factory without an explicit equinox stamps 2000.0.
    /// </summary>
    public class RaDec
    {
        public RaDec()
            : this(Angle.FromRads(0), Angle.FromRads(0))
        {
        }

        /// <summary>
        /// J2000.
        /// </summary>
        public RaDec(Angle ra, Angle dec)
            : this(ra, dec, 2000.0)
        {
        }

        /// <summary>
        /// Equinox is stored as given, not checked against the Ra and Dec values.
        /// </summary>
        public RaDec(Angle ra, Angle dec, double equinox)
        {
            Ra = ra;
            Dec = dec;
            Equinox = equinox;
        }

        /// <summary>
        /// J2000.
        /// </summary>
        public static RaDec FromRads(double raRads, double decRads)
        {
            return new RaDec(Angle.FromRads(raRads), Angle.FromRads(decRads));
        }

        /// <summary>
        /// J2000.
        /// </summary>
        public static RaDec FromHoursDegs(double raHours, double decDegs)
        {
            return new RaDec(Angle.FromHours(raHours), Angle.FromDegs(decDegs));
        }

        public Angle Ra { get; set; }

        public Angle Dec { get; set; }

        public double Equinox { get; set; }

        /// <summary>
        /// Hour angle is LMST minus RA, wrapped into 0 to 24 hours so a negative difference becomes
        /// a western hour angle.
        /// </summary>
        public HaDec ToHaDec(LatLon site, double jd)
        {
            // Get the LMST.
            Angle lmst = site.Lmst(jd);
            // Get the hour angle.
            Angle ha = lmst - Ra;
            ha = ha.RerangeHours(0.0, 24.0);
            // The declination carries over unchanged, since hour angle and RA share the same pole.
            return new HaDec(ha, Dec);
        }

        public AltAz ToAltAz(LatLon site, double jd)
        {
            HaDec haDec = ToHaDec(site, jd);
            return haDec.ToAltAz(site);
        }

        /// <summary>
        /// Converts to J2000 equinox (from the current time epoch), using precession.
        /// </summary>
        public RaDec NowToJ2000()
        {
            return JDToJ2000(AstroTime.JulianDay());
        }

        /// <summary>
        /// The result is always stamped 2000.0 through FromRads, whatever Equinox this instance
        /// held.
        /// </summary>
        public RaDec JDToJ2000(double jd)
        {
            double raRads, decRads;
            ACT.FromJDToJ2000(jd, Ra.Rads, Dec.Rads, out raRads, out decRads);
            return FromRads(raRads, decRads);
            
        }

        /// <summary>
        /// Converts to current time epoch.
        /// </summary>
        public RaDec J2000ToNow()
        {
            return J2000ToJD(AstroTime.JulianDay());
        }

        /// <summary>
        /// This instance's Ra and Dec are read as J2000 even if Equinox says otherwise; the result
        /// is labelled with the epoch of jd in Julian years.
        /// </summary>
        public RaDec J2000ToJD(double jd)
        {
            double raRads, decRads;
            ACT.FromJ2000ToJD(jd, Ra.Rads, Dec.Rads, out raRads, out decRads);
            return new RaDec(Angle.FromRads(raRads), Angle.FromRads(decRads), ACT.JulianEpoch(jd));
        }
    }
}
