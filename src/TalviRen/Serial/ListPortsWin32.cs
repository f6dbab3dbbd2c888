/*
 * Enumerates present serial devices through SetupAPI and the device registry, and returns
 * SerialPortInfo entries keyed by the registry PortName value. Two device sets are walked in turn,
 * first the COM port interface GUID and then the second GUID. Each set is opened, iterated by
 * index until SetupDiEnumDeviceInfo fails, and destroyed before the next. For each device the
 * PortName is read first. A name already in the result, or one starting with LPT, is skipped;
 * otherwise the instance ID, hardware ID and registry property 0 are read into the entry.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;


namespace TalviRen.Serial
{
    public class ListPortsWin32
    {
        static Guid GUID_DEVINTERFACE_COMPORT = new Guid("{86E0D1E0-8089-11D0-9CE4-08003E301F73}"); // Device interface class GUID for COM ports
        static Guid GUID_DEVINTERFACE_SERENUM_BUS_ENUMERATOR = new Guid("{4D36E978-E325-11CE-BFC1-08002BE10318}"); // Serenum class GUID		
        /// <summary>
        /// Returns an empty dictionary when neither set yields a device. A port found in both sets
        /// keeps its first entry, because later duplicates are skipped.
        /// </summary>
        public static Dictionary<string, SerialPortInfo> GetSerialPortsWin32()
        {
            Dictionary<string, SerialPortInfo> serialPorts = new Dictionary<string, SerialPortInfo>();

            // Search both GUID_DEVINTERFACE_COMPORT and GUID_DEVINTERFACE_SERENUM_BUS_ENUMERATOR to capture serial ports 
            // that work through the Serenum driver (not COM), but do not capture on some setups, such as ASIX USB Serial Port
            ArgsForSetupDiGetClassDevs[] argsForSetupDiGetClassDevsList = new ArgsForSetupDiGetClassDevs[] {
                new ArgsForSetupDiGetClassDevs(GUID_DEVINTERFACE_COMPORT, PInvoke.DiGetClassFlags.DIGCF_PRESENT | PInvoke.DiGetClassFlags.DIGCF_DEVICEINTERFACE),
                new ArgsForSetupDiGetClassDevs(GUID_DEVINTERFACE_SERENUM_BUS_ENUMERATOR, PInvoke.DiGetClassFlags.DIGCF_PRESENT)
            };
            // The second set is opened without DIGCF_DEVICEINTERFACE, so SetupAPI treats its GUID
            // as a setup class rather than an interface class.
            foreach(ArgsForSetupDiGetClassDevs argsForSetupDiGetClassDevs in argsForSetupDiGetClassDevsList)
            {
                // This handle is used until SetupDiDestroyDeviceInfoList at the end of the pass,
                // and deviceInfoData below refers into it.
                IntPtr hardwareDeviceInfoSet = PInvoke.SetupDiGetClassDevs(ref argsForSetupDiGetClassDevs.Guid, null, IntPtr.Zero, (uint)argsForSetupDiGetClassDevs.DiGetClassFlags);

                PInvoke.SP_DEVINFO_DATA deviceInfoData = new PInvoke.SP_DEVINFO_DATA();
                // cbSize must hold the struct's marshaled size before the enumeration call, or
                // SetupDiEnumDeviceInfo rejects the struct.
                deviceInfoData.cbSize = (uint)Marshal.SizeOf(deviceInfoData);
                uint deviceInfoIndex = 0;
                // The index starts at 0 and rises by one per device; the call returns false once
                // the index passes the last device, which ends the loop.
                while (PInvoke.SetupDiEnumDeviceInfo(hardwareDeviceInfoSet, deviceInfoIndex, ref deviceInfoData))
                {
                    deviceInfoIndex++;

                    SerialPortInfo serialPortInfo = new SerialPortInfo();

                    // Open Device Key corresponding to this device info
                    IntPtr hDeviceRegistryKey = PInvoke.SetupDiOpenDevRegKey(hardwareDeviceInfoSet, ref deviceInfoData, 
                        PInvoke.DICS_FLAG_GLOBAL,
                        0, 
                        PInvoke.DIREG_DEV,
                        PInvoke.KEY_READ);
                    // The size is in bytes and is passed by ref, so after the call it holds the
                    // byte count the value needed, which is stored as NameRequiredSizeBytes.
                    uint portNameSize = 1024;
                    StringBuilder portName = new StringBuilder((int)portNameSize);
                    uint unusedPortType = 0;
                    PInvoke.RegQueryValueEx(hDeviceRegistryKey, "PortName", 0, out unusedPortType, portName, ref portNameSize);
                    // The key is closed straight after the single read; only the text already
                    // copied into portName is used afterwards.
                    PInvoke.RegCloseKey(hDeviceRegistryKey);

                    serialPortInfo.Name = portName.ToString();
                    serialPortInfo.NameRequiredSizeBytes = portNameSize;

                    // Make sure the port name hasn't already been seen before adding
                    if (serialPorts.ContainsKey(serialPortInfo.Name))
                    {
                        
                    }
                    else if (portName.ToString().StartsWith("LPT"))
                    {
                        // Names beginning with LPT are left out of the result, and a line is
                        // written to the console for each.
                        Console.WriteLine("Ignoring {0}", portName.ToString());
                    }
                    else
                    {

                        #region Hardware ID and Friendly name
                        // The instance ID size is counted in characters, unlike the byte sizes
                        // passed to the registry-property and registry-value reads.
                        int hardwareIdFullSize = 1024;
                        StringBuilder hardwareIdFull = new StringBuilder(hardwareIdFullSize);

                        int hardwareIdFullRequiredSize;
                        PInvoke.SetupDiGetDeviceInstanceId(hardwareDeviceInfoSet, ref deviceInfoData, hardwareIdFull, hardwareIdFullSize, out hardwareIdFullRequiredSize);

                        serialPortInfo.HardwareIdFull = hardwareIdFull.ToString();
                        serialPortInfo.HardwareIdFullRequiredSizeBytes = (uint)hardwareIdFullRequiredSize;

                        // Also interrogate via a different method that will take out the virtual instance stuff:- USB\VID_0403&PID_6001&MI_03\&26829888&0&0009
                        uint prop;
                        // The same variable is passed as the buffer size and as the out parameter,
                        // so after the call it holds the required size that SetupAPI reports.
                        uint hardwareIdFallbackSizeBytes = 1024;
                        StringBuilder hardwareIdFallback = new StringBuilder((int)hardwareIdFallbackSizeBytes);
                        PInvoke.SetupDiGetDeviceRegistryProperty(hardwareDeviceInfoSet, ref deviceInfoData, PInvoke.SPDRP_HARDWAREID, out prop, hardwareIdFallback, hardwareIdFallbackSizeBytes, out hardwareIdFallbackSizeBytes);
                        serialPortInfo.HardwareIdFallback = hardwareIdFallback.ToString();
                        serialPortInfo.HardwareIdFallbackRequiredSizeBytes = hardwareIdFallbackSizeBytes;


                        // Friendly name is like "Silicon Labs Proprietary USB to UART Bridge"

                        #endregion

                        #region friendly name

                        uint friendlyNameSizeBytes = 1024;
                        StringBuilder friendlyName = new StringBuilder((int)friendlyNameSizeBytes);
                        uint friendlyNameRequiredSizeBytes;
                        // Only this call's return value is kept, as HasFriendlyName; the text and
                        // size are stored whatever it returns.
                        bool hasFriendlyName = PInvoke.SetupDiGetDeviceRegistryProperty(hardwareDeviceInfoSet, ref deviceInfoData, 0, out prop, friendlyName, friendlyNameSizeBytes, out friendlyNameRequiredSizeBytes);
                        serialPortInfo.HasFriendlyName = hasFriendlyName;
                        serialPortInfo.FriendlyName = friendlyName.ToString();
                        serialPortInfo.FriendlyNameRequiredSizeBytes = friendlyNameRequiredSizeBytes;

                        #endregion


                        // If we got a valid serial port, add it to the output dictionary
                        serialPorts[serialPortInfo.Name] = serialPortInfo;
                    }
                } // Loop through device Info

                // Frees this pass's device set before the next GUID is processed.
                PInvoke.SetupDiDestroyDeviceInfoList(hardwareDeviceInfoSet);
            } // Loop through Arg Lists


            return serialPorts;
        }
    }

    /// <summary>
    /// Pairs a GUID with the flags for one SetupDiGetClassDevs call. Guid is a field rather than a
    /// property so it can be passed by ref.
    /// </summary>
    class ArgsForSetupDiGetClassDevs
    {
        public Guid Guid;
        public PInvoke.DiGetClassFlags DiGetClassFlags;

        public ArgsForSetupDiGetClassDevs(Guid guid, PInvoke.DiGetClassFlags diGetClassFlags)
        {
            Guid = guid;
            DiGetClassFlags = diGetClassFlags;
        }
    }

}
