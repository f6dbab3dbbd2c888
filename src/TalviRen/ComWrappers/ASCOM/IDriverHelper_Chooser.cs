using TalviRen.SafeComWrapper;

namespace TalviRen.ComWrappers.ASCOM
{
    /// <summary>
    /// ASCOM chooser dialog helper
    /// </summary>
    [ComProgId("DriverHelper.Chooser")]
    public interface IDriverHelper_Chooser
    {
        /// <summary>
        /// Gets/sets the ASCOM device type ("Telescope", "Camera", etc.)
        /// </summary>
        /// <value>The type of the device.</value>
        string DeviceType { get; set; }
        /// <summary>
        /// Show the configuration dialog
        /// </summary>
        /// <returns>
        /// The ProgID of the selected driver, or an empty string if cancelled.
        /// </returns>
        string Choose();
        /// <summary>
        /// Show the configuration dialog with a set device ID preselected
        /// </summary>
        /// <param name="CurrentDriverID">The ProgID of the device to be preselected.</param>
        /// <returns>
        /// The ProgID of the selected driver, or an empty string if cancelled.
        /// </returns>
        string Choose(string CurrentDriverID);
    }
}
