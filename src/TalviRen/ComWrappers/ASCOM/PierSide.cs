namespace TalviRen.ComWrappers.ASCOM
{
    /// <summary>
    ///  ASCOM recommendation - PierSide
    /// </summary>
    public enum PierSide
    {
        /// <summary>
        ///  ASCOM recommendation - East
        /// </summary>
        East = 0,
        /// <summary>
        ///  ASCOM recommendation - West
        /// </summary>
        West = 1
    }
}
