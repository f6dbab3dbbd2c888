/*
 * Declares an enumeration of virtual machine kinds, with None as 0, and tle_t, a mutable struct of
 * public orbital-element fields plus a few derived values.
 */
using System;

namespace TalviRen
{
    public enum VirtualMachine
    {
        None,
        VirtualBox,
        VMWare,
        VirtualPC,
        Parallels,
    }

    /// <summary>
    /// Because tle_t is a struct, assigning it copies every field. The one exception is intl_desig,
    /// a string, whose reference is copied rather than the text.
    /// </summary>
    public struct tle_t
    {
        public double epoch;
        public double xndt2o;
        public double xndd6o;
        public double bstar;
        public double xincl;
        public double xnodeo;
        public double eo;
        public double omegao;
        public double xmo;
        public double xno;
        public Int32 norad_number;
        public Int32 bulletin_number;
        public Int32 revolution_number;
        public char classification;
        public char ephemeris_type;
        public String intl_desig;
        public double DistanceMeanFromEarth;
        public double DaysPerRev;
        public bool IsDeep;
    }
}
