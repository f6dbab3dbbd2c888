/*
 * Runs a background thread that, about once a second, gathers port descriptions from WMI and tests
 * each port by opening and closing it. The thread publishes both results as dictionaries through
 * fields guarded by _locker, replacing them each round. Each Get method returns the latest
 * dictionary and clears the field, so a caller gets null until the next round finishes. Start
 * launches the thread only if none is alive, and RequestStop sets the flag and pulses _sleepLock.
 * The thread checks the flag between steps, so a stop takes effect after the step in progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO.Ports;
using System.Management;

namespace TalviRen.ServiceThreads
{
    public class ComPortIdentificationService
    {
        private Thread _auxInfoUpdateThread;
        /// <summary>
        /// _locker guards the stop flag and both result fields; _sleepLock is used only for the
        /// wait and its wake-up pulse.
        /// </summary>
        private object _locker = new object();
        private object _sleepLock = new object();
        private bool _stopRequested = false;
        private Dictionary<string, string> _descriptionResult = null; // null means Not updated; or returned by GetLatestDescription()
        private Dictionary<string, string> _portAvailabilityResult = null; // null means Not updated; or returned by GetLatestPortAvailability()

        public ComPortIdentificationService()
        {
        }

        public void Start()
        {

            // A second Start while the thread runs does nothing; once the thread has exited, a new
            // one is created.
            if (_auxInfoUpdateThread == null || !_auxInfoUpdateThread.IsAlive)
            {
                _stopRequested = false;
                _auxInfoUpdateThread = new Thread(MainLoop);
                // A background thread does not keep the process alive when it exits.
                _auxInfoUpdateThread.IsBackground = true;
                _auxInfoUpdateThread.Start();
            }
        }

        /// <summary>
        /// Does not wait for the thread to end. A pulse sent while the thread is not waiting is
        /// lost, so the stop can then take up to the full one-second wait.
        /// </summary>
        public void RequestStop()
        {
            lock (_locker)
            {
                _stopRequested = true;
            }
            lock (_sleepLock)
            {
                Monitor.Pulse(_sleepLock);
            }
        }

        /// <summary>
        /// Take-once read: returns null if no round has finished since the last call, otherwise the
        /// dictionary, which the thread never touches again because each round builds a new one.
        /// </summary>
        public Dictionary<string, string> GetLatestDescriptions()
        {
            lock (_locker)
            {
                Dictionary<string, string> result = _descriptionResult;
                _descriptionResult = null;
                return result;
            }
        }

        /// <summary>
        /// Same take-once rule as GetLatestDescriptions.
        /// </summary>
        public Dictionary<string, string> GetLatestPortAvailability()
        {
            lock (_locker)
            {
                Dictionary<string, string> result = _portAvailabilityResult;
                _portAvailabilityResult = null;
                return result;
            }
        }

        private void MainLoop()
        {
            while (true)
            {
                if (StopRequested) break;

                System.Diagnostics.Trace.WriteLine("ThreadLoop " + DateTime.Now.ToString());

                // COM Port Descriptions (FriendlyName)
                Dictionary<string, string> portDescriptions;
                try
                {
                    portDescriptions = GetDescriptions();
                }
                catch (Exception)
                {
                    // A failed WMI query publishes nothing new for this round.
                    portDescriptions = null;
                }
                lock (_locker)
                {
                    // Keeps the previous unread result when the query failed, so a failure does
                    // not clear it.
                    if (portDescriptions != null) _descriptionResult = portDescriptions;
                }                
                if(StopRequested) break;


                // Port Availability
                Dictionary<string, string> portAvailibility = GetPortAvailability();                
                
                lock (_locker)
                {
                    // Always replaced, even by an empty dictionary when no ports are listed.
                    _portAvailabilityResult = portAvailibility;
                }


                // Check for Stop
                if (StopRequested) break;

                


                // Wait until Interval before looping
                lock (_sleepLock)
                {
                    // Waits up to 1000 ms; RequestStop's pulse ends the wait early.
                    Monitor.Wait(_sleepLock, 1000);
                }
            }
            System.Diagnostics.Trace.WriteLine("ComPortIdentificationServiceThread stopped");
        }

        /// <summary>
        /// Reads the flag under _locker so the loop sees a stop set from another thread.
        /// </summary>
        bool StopRequested
        {
            get
            {
                lock (_locker)
                {
                    return _stopRequested;
                }
            }
        }

        /// <summary>
        /// Maps port name to description. Off Windows it returns an empty dictionary; on Windows
        /// WMI failures propagate to the caller.
        /// </summary>
        public static Dictionary<string, string> GetDescriptions()
        {
            Dictionary<string, string> names = new Dictionary<string,string>();

            if (!Platform.IsWindows) return names;

            System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
            // This query by itself isn't quite the whole story,
            // since Virtual USB<->Serial ports (ex Digi) may be absent from Win32_SerialPort

            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select DeviceID, Description From Win32_SerialPort"))
            {
                foreach (ManagementObject port in searcher.Get())
                {
                    // DeviceID is the key, so the second query can overwrite an entry for the same
                    // port.
                    string deviceId = port["DeviceID"].ToString();
                    string description = Convert.ToString(port["Description"]);
                    names[deviceId] = description;
                }
            }

            // Try just in case there's Non-standard information 
            // Example "Digi International USB Serial Port (COM3)"
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select Name From Win32_PNPEntity Where Name Like '%(COM%)%'"))
            {
                foreach (ManagementObject port in searcher.Get())
                {
                    // "Digi International USB Serial Port (COM3)" gives group 1 "Digi
                    // International USB Serial Port" and group 2 "COM3"; names without a trailing
                    // "(COMn)" are skipped.
                    System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(port["Name"].ToString(), @"(.*) \((COM[0-9]+)\)$");
                    if (match.Success)
                    {
                        string description = match.Groups[1].ToString();
                        string deviceId = match.Groups[2].ToString();
                        // Overwrites any description the first query gave for the same port.
                        names[deviceId] = description;
                    }

                }
            }
            
            sw.Stop();


            return names;
        }

        /// <summary>
        /// Maps each listed name to "OK" when open and close succeed, "In Use" on
        /// UnauthorizedAccessException, or "Busy" on any other exception. Off Windows the keys are
        /// /dev paths.
        /// </summary>
        private Dictionary<string, string> GetPortAvailability()
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
             
            // Report in Use status for (open/close) unavailable ports
            String[] ports = Serial.Mono.SerialPort.GetPortNames();
            foreach (String port in ports)
            {
                try
                {
                    // The using block makes Dispose run Close if anything throws after Open
                    // succeeds.
                    using (TalviRen.Serial.Mono.SerialPort test = new TalviRen.Serial.Mono.SerialPort(port))
                    {
                        System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
                        test.Open();
                        test.Close();
                        sw.Stop();

                        System.Diagnostics.Trace.WriteLine(port + " open for " + sw.ElapsedMilliseconds + " ms");

                        result[port] = "OK";
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    result[port] = "In Use";
                }
                catch (Exception)
                {
                    result[port] = "Busy";
                }
            }

            return result;
        }
    }
}
