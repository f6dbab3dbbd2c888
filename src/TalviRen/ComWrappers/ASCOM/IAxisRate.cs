namespace TalviRen.ComWrappers.ASCOM
{
    /// <summary>
    /// An encapsulation of a pair of rates (double) defining a range
    /// </summary>
    public interface IAxisRate
    {
        /// <summary>
        /// The minimum value
        /// </summary>
        double Minimum { get; }
        /// <summary>
        /// The maximum value
        /// </summary>
        double Maximum { get; }
    }
}
