/*
 * Plain record of one serial port: its name, hardware IDs and friendly-name text, each paired with
 * the size reported by the OS call that produced it.
 */
namespace TalviRen.Serial
{
    public class SerialPortInfo
    {
        public string Name;

        public uint NameRequiredSizeBytes;

        public string HardwareIdFull;

        public uint HardwareIdFullRequiredSizeBytes;

        public string HardwareIdFallback;
        
        public uint HardwareIdFallbackRequiredSizeBytes;
        
        public bool HasFriendlyName;
        
        public string FriendlyName;

        public uint FriendlyNameRequiredSizeBytes;

        /// <summary>
        /// Neither ListPorts nor ListPortsWin32 sets these USB fields.
        /// </summary>
        public bool HasUsbVendorId;
        
        public string UsbVendorId;
        
        public bool HasUsbProductId;

        public string UsbProjectId;

        public bool HasSerialNumber;

        public string UsbSerialNumber;
    }
}
