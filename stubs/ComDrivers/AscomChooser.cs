// Stand-in for the ASCOM Platform's driver chooser ("DriverHelper.Chooser"), which is not here.
// It carries that ProgId so SafeComWrapper.ComClass<T>.Create() finds it where there is no COM.
// A plain stand-in: no dialog is shown; Choose answers with the driver it was given, or "" as a
// cancelled dialog does.
using System.Runtime.InteropServices;

namespace ComDrivers
{
    [ProgId("DriverHelper.Chooser")]
    public class AscomChooser
    {
        public string DeviceType { get; set; } = "Telescope";

        public string Choose()
        {
            return Choose("");
        }

        public string Choose(string currentDriverId)
        {
            return currentDriverId ?? "";
        }
    }
}
