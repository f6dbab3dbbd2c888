using System;

namespace TalviRen.Maths
{
    /// <summary>
    /// Unit conversions and small numeric helpers; Rerange, RoundInt and Clamp are also
    /// extension methods on double.
    /// </summary>
    public static class MathUtil
    {
        public static double DegsToRads(double degs)
        {
            return degs * Math.PI / 180.0;
        }

        public static double RadsToDegs(double rads)
        {
            return rads * 180.0 / Math.PI;
        }

        public static double ArcsecToRads(double arcsec)
        {
            return DegsToRads(arcsec / 3600.0);
        }

        public static double ArcminToRads(double arcmin)
        {
            return DegsToRads(arcmin / 60.0);
        }

        /// <summary>
        /// Wraps the value into [min, max) modulo the span, so -20 becomes 340 for (0, 360).
        /// </summary>
        public static double Rerange(this double value, double min, double max)
        {
            double span = max - min;
            double result = (value - min) % span;
            if (result < 0)
                result += span;
            return result + min;
        }

        public static int RoundInt(this double value)
        {
            return (int)Math.Round(value);
        }

        public static double Clamp(this double value, double min, double max)
        {
            if (value < min)
                return min;
            if (value > max)
                return max;
            return value;
        }
    }
}
