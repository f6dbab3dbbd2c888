/*
 * Managed declaration of the standard COM IClassFactory, imported by its well-known IID as an
 * IUnknown-based interface. Its method order defines the vtable layout, so CreateInstance must
 * stay before LockServer.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TalviRen;

namespace TalviRen.LocalServerLib {
	[ComVisible(false)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComImport()]
	[Guid("00000001-0000-0000-C000-000000000046")]
	public interface IClassFactory {
		void CreateInstance(IntPtr pUnkOuter, ref Guid riid, out IntPtr ppvObject);
		void LockServer(bool fLock);
	}
}
