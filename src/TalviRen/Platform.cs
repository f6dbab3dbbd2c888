using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.IO;
using System.Management;

namespace TalviRen {
	public class Platform {
		public static bool IsWindows {
			get {
				return Environment.OSVersion.Platform == PlatformID.Win32NT;
			}
		}

		// Detect Mac OS X. This code is taken from the Mono FAQ.
		public static bool IsMac {
			get {
				return Directory.Exists("/Applications")
				&& Directory.Exists("/System")
				&& Directory.Exists("/Users")
				&& Directory.Exists("/Volumes");
			}
		}

		/// <summary>
		/// Queries WMI Win32_ComputerSystem and returns one entry per object that has both
		/// Manufacturer and Model. Off Windows it returns an empty array without touching
		/// System.Management.
		/// </summary>
		public static SystemModelInfo[] SystemModelInfo {
			get {
				if (!IsWindows) {
					return new SystemModelInfo[] { };
				}

				var results = new List<SystemModelInfo>();

				// Win32 WMI interaction code taken from:
				// http://www.codeproject.com/Articles/9105/Get-machine-MAC-address-using-WMI-in-C
				// http://stackoverflow.com/questions/874153/where-in-the-wmi-namespace-can-os-and-hardware-version-numbers-be-found/874415#874415
		        using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * from Win32_ComputerSystem")) {
		            using (ManagementObjectCollection mObjectCollection = searcher.Get()) 
		            {
		                foreach (ManagementObject mObject in mObjectCollection)
		                {
		                	// A missing property makes the indexer yield null and ToString throw,
		                	// so that object is skipped rather than failing the whole query.
		                	try {
		                		var info = new SystemModelInfo();
				                info.Manufacturer = mObject["Manufacturer"].ToString();
				                info.Model = mObject["Model"].ToString();
		                    	results.Add(info);
		                    }
		            		catch (Exception)
		            		{
		            		}
		                }
		            }
		        }

		        return results.ToArray();
			}
		}

		public static VirtualMachine VirtualMachineType {
			get {
				// Order of the checks matters: the first entry that matches any rule wins, and the
				// comparisons are exact and case-sensitive, so "VMware, Inc." would not match
				// "vmware".
				foreach (var info in SystemModelInfo) {
					if (info.Manufacturer == "microsoft corporation") {
						return VirtualMachine.VirtualPC;
					}
					if (info.Manufacturer == "vmware") {
						return VirtualMachine.VMWare;
					}
					if (info.Model == "VirtualBox") {
						return VirtualMachine.VirtualBox;
					}
				}

				// Also returned when the model list is empty, which is always the case off
				// Windows.
				return VirtualMachine.None;
			}
		}

		public static bool IsRunningVirtualMachine
		{
			get {
				return VirtualMachineType != VirtualMachine.None;
			}
		}
	}

	public class SystemModelInfo {
		public string Manufacturer;
		public string Model;
	}

	// A subclass of System.IO.Ports.SerialPort that fixes an issue where closing a
	// port can sometimes hang indefinitely.
	//
	// See:
	// http://stackoverflow.com/questions/1000540/how-to-timeout-a-serial-port-read
	// http://www.codeproject.com/Articles/5112/A-hack-to-avoid-the-hang-on-Close-statement-in-Net
	//
	public class PWSerialPort : System.IO.Ports.SerialPort {

    	#region P/Invoke declarations

	    // Internal Constants for EscapeCommunicationFunction()

	    // RTS value for the EscapeCommunicationFunction().
	    // Equivalent to the Win32 define of the same name.
	    internal const int FRTSCONTROL = 12;

	    // RTS values for the EscapeCommunicationFunction().
	    // Equivalent to the Win32 defines of the same names.
	    internal const int RTS_CONTROL_DISABLE = 0;
	    internal const int RTS_CONTROL_ENABLE = 1;

	    internal const int SETRTS = 3;  // set RTS bit high  (set to 1)
	    internal const int CLRRTS = 4;  // set RTS bit low  (set to 0)

		#endregion

	    [DllImport("kernel32.dll", SetLastError = true)]
	    internal static extern bool EscapeCommFunction(Microsoft.Win32.SafeHandles.SafeFileHandle hFile, int dwFunc);

	    public PWSerialPort()
	        : base() { }

	    public PWSerialPort(string portName)
	        : base(portName) { }

	    public PWSerialPort(string portName, int baudRate)
	        : base(portName, baudRate) { }

	    public PWSerialPort(string portName, int baudRate, System.IO.Ports.Parity parity, int dataBits, System.IO.Ports.StopBits stopBits)
	        : base(portName, baudRate, parity, dataBits, stopBits) { }

	    /// <summary>
	    /// Disposes the base stream first and on its own, and logs rather than rethrows both
	    /// failures, so a failing close never escapes Dispose.
	    /// </summary>
	    protected override void Dispose(bool disposing) {
	        try {
	            if (IsOpen) BaseStream.Dispose();
	        } catch (Exception e) {
	            System.Diagnostics.Trace.WriteLine("PWSerialPort: BaseStream Dispose error: " + e);
			}

	        try {
	            base.Dispose(disposing);
	        } catch (Exception e) {
	            System.Diagnostics.Trace.WriteLine("PWSerialPort: Dipose error: " + e);
			}
	    }

		// IMPORTANT:
		// Modern serial port interfaces use RS422 serial drivers that interpret a TxD
		// line with below 0V as High (1) and RS422 serial drivers that interpret a TxD
		// line with above 5V as Low (0). Therefore, on modern systems we want to set
		// RTS = Low to drive TxD = High and RTS = High to drive TxD = Low. Also note
		// that RTS line control behavior is also counterintuitive because RTS high
		// allows the device to transmit, and RTS low indicates the device is not
		// transmitting because it is busy. These control signal semantics do not apply
		// to the .NET control interface of a USB port because the USB driver will
		// automatically negate whatever line state the .NET control interface tries
		// to set with the intuitive choice for the given serial port:
		//
		// Set <port>.RtsEnable = true to force TxD = low
		// Set <port>.RtsEnable = false to force TxD = high
		//
		// The semantics of RtsEnable = true means you want to force the TxD line to High.
		//
		// Reference: http://stackoverflow.com/questions/16066299/serial-port-net-serialport-rtsenable-is-inverted
		// But this is likely the behavior for all Macs and some Linux platforms because the SetCommState
		// is not transfered correctly to the USB interfaces.
		public static void SetRtsLine(System.IO.Ports.SerialPort port, bool setLineHigh) {
			// Off Windows the RtsEnable property is the only control used; no handle reflection or
			// kernel32 call happens there.
			if (!TalviRen.Platform.IsWindows)
			{
				port.RtsEnable = setLineHigh;
			}
			else 
			{
				// Get the .NET serial class internal handle for the port
				var portHandle = GetHandle(port);

				// Note that EscapeCommFunction with SETRTS and CLRRTS work as intended as
				// expected. The problem is that after using
				// EscapeCommFunction the port's DcbFlag must be updated to match the intended
				// RTS state, otherwise the next port<.RtsEnable = true> or RtsEnable = false>
				// statement would clobber the EscapeCommFunction RTS state. Therefore we call
				// SetDcbFlag appropriately as below.
				if (!EscapeCommFunction(portHandle, (setLineHigh) ? SETRTS : CLRRTS)) {
					// Read straight after the failed call, before any other call can overwrite the
					// last Win32 error.
					var error = Marshal.GetLastWin32Error();
					throw new IOException("Error changing RTS line. Last Win32 error code: " + error);
				}

				// Must follow EscapeCommFunction so the stored DCB flag agrees with the line just
				// set; otherwise a later RtsEnable write would restore the previous state.
				if (setLineHigh) {
					SetDcbFlag(port, FRTSCONTROL, RTS_CONTROL_ENABLE);
				}
				else {
					SetDcbFlag(port, FRTSCONTROL, RTS_CONTROL_DISABLE);
				}
			}
			
		}

		// Obtains the SafeFileHandle of a .NET SerialPort instance.
		internal static Microsoft.Win32.SafeHandles.SafeFileHandle GetHandle(System.IO.Ports.SerialPort port)
		{
			// Uses reflection to access a private field and bypass the SerialPort class interface.
			var internalSerialStreamField = port.BaseStream.GetType().GetField("_handle",
					System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
	
	
			// The field name is a private detail of the framework's serial stream, so a runtime
			// without it ends up here.
			if (internalSerialStreamField == null) {
				throw new InvalidOperationException("internalSerialStream._handle not found");
			}
	
			return (Microsoft.Win32.SafeHandles.SafeFileHandle) internalSerialStreamField.GetValue(port.BaseStream);
		}

		// Sets the line to a given state
		//
		// port - The .NET serial port
		// setting - RTS_CONTROL_DISABLE or RTS_CONTROL_ENABLE
		// whichFlag - FRTSCONTROL
		internal static void SetDcbFlag(System.IO.Ports.SerialPort port, int whichFlag, int setting)
		{
			// Uses reflection to access a private method and bypass the SerialPort class interface.
			var dcbSetDcbFlagMethod = port.BaseStream.GetType().GetMethod("SetDcbFlag",
				System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null,
				new Type[] { typeof(int), typeof(int) }, null);

			// Error
			if (dcbSetDcbFlagMethod == null) {
				// Same dependency on a private framework method with an (int, int) signature as
				// GetHandle has on its field.
				throw new InvalidOperationException("internalSerialStream.SetDcbFlag(int,int) not found");
			}

			// Invokes underlying SerialStream.SetDcbFlag method with (whichFlag, setting)
			dcbSetDcbFlagMethod.Invoke(port.BaseStream, new object[] { whichFlag, setting });
		}
	}

	// WinForms single instance application implementation. Assures that only one
	// instance of the application is running by using a global mutex that can be
	// referenced by any instance of the running app.
	// https://stackoverflow.com/questions/1185519/in-a-windows-forms-application-how-can-i-resolve-am-abandonmutexexception-after
	public class SingleInstanceApp {
		/// <summary>
		/// Name of the mutex to use to determine whether the application is already running.
		/// </summary>
		public string MutexName { get; private set; }

		/// <summary>
		/// Name of the cross-process mutex.
		/// </summary>
		public string GlobalMutexName { get { return MakeGlobalMutexName(MutexName); } }

		public event Action AppAlreadyRunning;
		public event Action RunApp;

		/// <summary>
		/// The same name must be used by every copy of the app, since the mutex is found by name.
		/// </summary>
		public SingleInstanceApp(string mutexName) {
		    MutexName = mutexName;
		}

		/// <summary>
		/// Determines whether the single instance application is already running and, if it is not,
		/// notifies via on of delegates defined.
		/// </summary>
		public void Run() {
		    string globalMutexName = GlobalMutexName;
		    bool doContinue = false;

		    bool mutexWasAlreadyOpen;
		    // The mutex is created not owned; ownership is taken only through the zero-timeout
		    // wait below, so a second copy gets false at once instead of blocking.
		    using (var mutex = new System.Threading.Mutex(false, GlobalMutexName, out mutexWasAlreadyOpen)) {
		        try {
		            try {
		                doContinue = mutex.WaitOne(0, false);
		            } catch (System.Threading.AbandonedMutexException) {
		                // prior process crashed or was killed via Task Manager
		                System.Diagnostics.Trace.WriteLine("Handled AbandonMutexException");
		                // An abandoned mutex is now owned by this process, so it counts as a
		                // normal start and must also be released.
		                doContinue = true;
		            }

		            if (doContinue) {
		                // RunApp runs while the mutex is held, so the whole app lifetime is inside
		                // this call and other copies see it as running.
		                if (RunApp != null) RunApp();
		            }
		        } finally {
		            // Released only when owned; ReleaseMutex on an unowned mutex throws.
		            if (doContinue) mutex.ReleaseMutex();
		        }
		    }

		    // Raised after the mutex is disposed, so the handler runs without holding it.
		    if (!doContinue) {
		        if (AppAlreadyRunning != null) AppAlreadyRunning();
		        // already running
		    }
		}

		/// <summary>
		/// Makes a name that can be used for a global/cross-process mutex.
		/// </summary>
		/// <param name="mutexName"></param>
		/// <returns></returns>
		static string MakeGlobalMutexName(string mutexName) {
		    // The doubled braces produce literal braces: "abc" becomes Global\{abc}. The Global\
		    // prefix makes the name visible across sessions.
		    return string.Format(@"Global\{{{0}}}", mutexName);
		}

		/// <summary>
		/// Determines whether or not the specified application is already running.
		/// </summary>
		/// <param name="mutexName">Unique name of the mutex to determine application running state.</param>
		/// <returns>
		/// <c>true</c> if the application is already running; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsAppRunning(string mutexName) {
		    // If no other copy holds the mutex, Run briefly takes and releases it; RunApp has no
		    // handler, so nothing starts.
		    bool isRunning = false;

		    var instance = new SingleInstanceApp(mutexName);
		    // the app is already running?
		    instance.AppAlreadyRunning += () => {
		        isRunning = true; // prevent continuation
		    };

		    // nothing to do, just ping/get the state of the other instance
		    instance.Run();

		    return isRunning;
		}

		[System.Runtime.InteropServices.DllImport("User32")]   
		private static extern int SetForegroundWindow(IntPtr hwnd); 

		[System.Runtime.InteropServices.DllImport("User32")]  
		private static extern bool ShowWindow(IntPtr hwnd, int cmdshow);   

		private const int SW_RESTORE = 9;  

		public static bool ShowOtherInstance() {
			// Retrieve this process's name
			var currentProcess = System.Diagnostics.Process.GetCurrentProcess();
			string currentName = currentProcess.ProcessName;

			// Also try to find the Visual Studio .vshost process since it
			// will have the same process path.
			var findProcessNames = new List<string>();
			findProcessNames.Add(currentName);
			// Pairs the name with its .vshost form in whichever direction applies, so "App" also
			// searches "App.vshost" and "App.vshost" also searches "App".
			if (currentName.EndsWith(".vshost")) {
				findProcessNames.Add(currentName.Replace(".vshost", ""));
			}
			else {
				findProcessNames.Add(currentName + ".vshost");
			}

			// Test for the processes
			foreach (var findProcessName in findProcessNames) {
				// Retrieve all processes that have that name
				var runningProcesses = System.Diagnostics.Process.GetProcessesByName(findProcessName);

				// Only the first process found other than this one is used; the method returns on
				// it either way.
				foreach (System.Diagnostics.Process process in runningProcesses) {
					// Find the process that not have the same ID that this that one.

					if (process.Id == currentProcess.Id) {
						// It's me so ignore. No other version of this program can have this ID.
						continue;
					}
					
					var handle = process.MainWindowHandle;
					// Returns false rather than trying further processes when the first match has
					// no main window.
					if (handle == IntPtr.Zero) {
						// Don't show the window if it is hidden instead of minimized.
						return false;
					}

					// Restores a minimized window before bringing it to the front.
					ShowWindow(handle, SW_RESTORE);  
					SetForegroundWindow(handle);

					return true;
				}
			}

			return false;
		}
	}
}
