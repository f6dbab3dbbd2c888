namespace TalviRen.ComWrappers.ASCOM
{
    /// <summary>
    ///  Recommendations about the axes for the Telescope - TelescopeAxes
    /// </summary>
    public enum TelescopeAxes
    {
        /// <summary>
        ///  ASCOM recommendation - Primary
        /// </summary>
        Primary = 0,
        /// <summary>
        ///  ASCOM recommendation - Secondary
        /// </summary>
        Secondary = 1,
        /// <summary>
        /// ASCOM recommendation - Tertiary
        /// </summary>
        Tertiary = 2
    }
}
