/*
 * CCD info result whose name and readoutInfo fields are marshalled inline as a fixed 64-character
 * string and a 20-element struct array.
 */
using System.Runtime.InteropServices;

namespace TalviRen.Hardware.SBIG {
	public struct GetCCDInfoResults0 {
		public ushort firmwareVersion;
		public CameraType cameraType;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=64)]
		public string name;
		public ushort readoutModes;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=20, ArraySubType=UnmanagedType.Struct)]
		public ReadoutInfo[] readoutInfo;
	}
}
