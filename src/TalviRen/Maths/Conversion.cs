namespace TalviRen.Maths
{
    /// <summary>
    /// Unit constants.
    /// </summary>
    public static class Conversion
    {
        /// <summary>
        /// Kilometres in one astronomical unit (IAU 2012).
        /// </summary>
        public const double KilometersPerAU = 149597870.7;
    }
}
