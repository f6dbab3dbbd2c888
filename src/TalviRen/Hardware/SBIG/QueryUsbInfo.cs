/*
 * One USB query entry: a found flag, the camera type, and fixed 64- and 10-character inline
 * strings for the name and serial number.
 */
using System.Runtime.InteropServices;

namespace TalviRen.Hardware.SBIG {
	public struct QueryUsbInfo {
		public ushort     cameraFound;
	    public CameraType cameraType;
	    [MarshalAs(UnmanagedType.ByValTStr, SizeConst=64)]
	    public string name;
	    [MarshalAs(UnmanagedType.ByValTStr, SizeConst=10)]
	    public string serialNumber;
	}
}
