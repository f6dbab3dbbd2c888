using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.IO.Ports;

#if NET_2_0
#endif
using System.Runtime.Remoting.Lifetime;
using Microsoft.Win32.SafeHandles;
using System.Security.Permissions;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace TalviRen.Serial.Mono
{
    /// <summary>
    /// Serial port that also opens devices Mono's own port cannot, such as pseudo-terminals. Off
    /// Windows it talks to the device through Mono's native serial helper; a line without modem
    /// signals reads CtsHolding false and ignores RtsEnable. On Windows it hands on to
    /// System.IO.Ports.SerialPort.
    /// </summary>
    public class SerialPort : System.ComponentModel.Component
    {
        private const string NativeHelper = "MonoPosixHelper";

        [DllImport(NativeHelper, SetLastError = true)]
        private static extern int open_serial(string portName);

        [DllImport(NativeHelper, SetLastError = true)]
        private static extern int close_serial(int fd);

        [DllImport(NativeHelper, SetLastError = true)]
        private static extern int read_serial(int fd, byte[] buffer, int offset, int count);

        [DllImport(NativeHelper, SetLastError = true)]
        private static extern int write_serial(int fd, byte[] buffer, int offset, int count, int timeout);

        [DllImport(NativeHelper, SetLastError = true)]
        private static extern bool set_attributes(int fd, int baudRate, Parity parity, int dataBits, StopBits stopBits, Handshake handshake);

        [DllImport(NativeHelper, SetLastError = true)]
        private static extern SerialSignal get_signals(int fd, out int error);

        [DllImport(NativeHelper, SetLastError = true)]
        private static extern int set_signal(int fd, SerialSignal signal, bool value);

        /// <summary>
        /// Ports this process has open, so that a second Open of one reports it in use.
        /// </summary>
        private static readonly HashSet<string> OpenPorts = new HashSet<string>();

        private int _fd = -1;
        private System.IO.Ports.SerialPort _windowsPort;
        private bool _rtsEnable;

        public SerialPort(string portName)
            : this(portName, 9600)
        {
        }

        public SerialPort(string portName, int baudRate)
        {
            PortName = portName;
            BaudRate = baudRate;
        }

        public string PortName { get; private set; }

        public int BaudRate { get; private set; }

        public bool IsOpen
        {
            get { return _fd >= 0 || (_windowsPort != null && _windowsPort.IsOpen); }
        }

        public static string[] GetPortNames()
        {
            if (Platform.IsWindows)
            {
                return System.IO.Ports.SerialPort.GetPortNames();
            }
            string[] prefixes = { "ttyS", "ttyUSB", "ttyACM", "ttyAMA" };
            return System.IO.Directory.GetFiles("/dev", "tty*")
                .Where(path => prefixes.Any(prefix => System.IO.Path.GetFileName(path).StartsWith(prefix)))
                .OrderBy(path => path)
                .ToArray();
        }

        /// <summary>
        /// Throws UnauthorizedAccessException when the port is in use, IOException when it cannot
        /// be opened otherwise.
        /// </summary>
        public void Open()
        {
            if (IsOpen)
            {
                throw new InvalidOperationException("Port is already open");
            }
            if (Platform.IsWindows)
            {
                _windowsPort = new System.IO.Ports.SerialPort(PortName, BaudRate);
                _windowsPort.Open();
                return;
            }
            lock (OpenPorts)
            {
                if (OpenPorts.Contains(PortName))
                {
                    throw new UnauthorizedAccessException(PortName + " is in use");
                }
                int fd = open_serial(PortName);
                if (fd < 0)
                {
                    int errno = Marshal.GetLastWin32Error();
                    // EACCES and EBUSY.
                    if (errno == 13 || errno == 16)
                    {
                        throw new UnauthorizedAccessException(PortName + " is in use or not accessible");
                    }
                    throw new System.IO.IOException("Unable to open " + PortName + " (errno " + errno + ")");
                }
                if (!set_attributes(fd, BaudRate, Parity.None, 8, StopBits.One, Handshake.None))
                {
                    close_serial(fd);
                    throw new System.IO.IOException("Unable to set the attributes of " + PortName);
                }
                _fd = fd;
                OpenPorts.Add(PortName);
            }
        }

        public void Close()
        {
            if (_windowsPort != null)
            {
                _windowsPort.Close();
                _windowsPort = null;
            }
            if (_fd >= 0)
            {
                close_serial(_fd);
                _fd = -1;
                lock (OpenPorts)
                {
                    OpenPorts.Remove(PortName);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            Close();
            base.Dispose(disposing);
        }

        public bool RtsEnable
        {
            get { return _windowsPort != null ? _windowsPort.RtsEnable : _rtsEnable; }
            set
            {
                _rtsEnable = value;
                if (_windowsPort != null)
                {
                    _windowsPort.RtsEnable = value;
                }
                else if (_fd >= 0)
                {
                    // Fails on a line without modem signals, which then keeps its state.
                    set_signal(_fd, SerialSignal.Rts, value);
                }
            }
        }

        public bool CtsHolding
        {
            get
            {
                if (_windowsPort != null)
                {
                    return _windowsPort.CtsHolding;
                }
                CheckOpen();
                int error;
                SerialSignal signals = get_signals(_fd, out error);
                return error == 0 && (signals & SerialSignal.Cts) != 0;
            }
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            if (_windowsPort != null)
            {
                _windowsPort.Write(buffer, offset, count);
                return;
            }
            CheckOpen();
            if (write_serial(_fd, buffer, offset, count, 1000) < 0)
            {
                throw new System.IO.IOException("Write to " + PortName + " failed (errno " + Marshal.GetLastWin32Error() + ")");
            }
        }

        /// <summary>
        /// All bytes received so far, without waiting; an empty array when none have come.
        /// </summary>
        public byte[] ReadExistingBytes()
        {
            var result = new List<byte>();
            var buffer = new byte[4096];
            if (_windowsPort != null)
            {
                int available = _windowsPort.BytesToRead;
                var bytes = new byte[available];
                int n = available > 0 ? _windowsPort.Read(bytes, 0, available) : 0;
                return bytes.Take(n).ToArray();
            }
            CheckOpen();
            while (true)
            {
                // The port is opened non-blocking, so a read with nothing waiting returns at once.
                int n = read_serial(_fd, buffer, 0, buffer.Length);
                if (n <= 0)
                {
                    break;
                }
                result.AddRange(buffer.Take(n));
            }
            return result.ToArray();
        }

        private void CheckOpen()
        {
            if (_fd < 0)
            {
                throw new InvalidOperationException("Port is not open");
            }
        }
    }

    public class SerialErrorReceivedEventArgs : EventArgs
    {
        private SerialError eventType;

        internal SerialErrorReceivedEventArgs(SerialError eventType)
        {
            this.eventType = eventType;
        }

        public SerialError EventType
        {
            get { return eventType; }
        }
    }

    public class SerialPinChangedEventArgs : EventArgs
    {
        private SerialPinChange eventType;

        internal SerialPinChangedEventArgs(SerialPinChange eventType)
        {
            this.eventType = eventType;
        }

        public SerialPinChange EventType
        {
            get { return eventType; }
        }
    }
}
