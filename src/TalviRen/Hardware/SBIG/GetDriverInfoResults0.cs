/*
 * Driver version, a fixed 64-character inline name, and the maxRequest value.
 */
using System.Runtime.InteropServices;

namespace TalviRen.Hardware.SBIG {
	public struct GetDriverInfoResults0 {
		public ushort version;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=64)]
		public string name;
		public ushort maxRequest;
	}
}
