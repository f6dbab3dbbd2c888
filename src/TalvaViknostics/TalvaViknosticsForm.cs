/*
 * Runs a scripted serial diagnostic from the form's button. The click opens the selected port at
 * 19200 baud, logs the CTS line while RTS is toggled, and asks the user to press a hand controller
 * button. It then dumps the bytes that arrived and sends GET_VERSION packets to two addresses.
 * Each exchange follows the same order: SetRts raises RTS, Send writes and then clears RTS, and
 * ReadResponse polls for replies. Everything runs on the UI thread, so waits call
 * Application.DoEvents to keep the log repainting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using TalviRen;
using TalviRen.Serial;
using TalviRen.Serial.Mono;
using TalviRen.ServiceThreads;

using System.Threading;
using TalviRen.Hardware;
using TalviRen.Hardware.Solvavo;

namespace TalvaViknostics
{
    /// <summary>
    /// Form for communicating with SOLVAVO functions over the serial port (PC port).
    /// This is used for diagnostic purposes.
    /// </summary>
    public partial class TalvaViknosticsForm : Form
    {
        #region Constructor

        public TalvaViknosticsForm()
        {
            // InitializeComponent must run first because it creates textBoxLog, which the next
            // call uses.
            InitializeComponent();
            AltaNix.GuiUtil.TextboxCtrlASelectAll(textBoxLog);
        }

        #endregion

        /// <summary>
        /// Prefixes each line with local time to the millisecond, e.g. "14:03:07.042  Port opened".
        /// </summary>
        private void Log(string text, params object[] args)
        {
            DateTime t = DateTime.Now;
            string tStr = t.ToString("HH:mm:ss.fff");

            // With no args the text is appended verbatim, so exception text containing braces, as
            // logged by the error paths, is never parsed by string.Format.
            if (args.Length == 0)
            {
                textBoxLog.AppendText(tStr + "  " + text + Environment.NewLine);
            }
            else
            {
                textBoxLog.AppendText(tStr + "  "  + string.Format(text, args) + Environment.NewLine);
            }
        }

        /// <summary>
        /// Polls CTS up to 20 times at 10 ms, so it waits about 200 ms at most. A timeout is only
        /// logged, and callers send the packet anyway.
        /// </summary>
        private void SetRts(SerialPort port)
        {
            Log("Setting RTS");
            port.RtsEnable = true;

            bool ctsSet = false ;
            // wait for CTS to go high
            for (int i = 0; i < 20; i++)
            {
                if (port.CtsHolding)
                {
                    Log("CTS high");
                    ctsSet = true;
                    break;
                }
                Thread.Sleep(10);
                Application.DoEvents();
            }

            if (!ctsSet)
            {
                Log("CTS never went high");
            }
        }

        private void Send(SolvavoPacket packet, SerialPort port)
        {
            // The packet is encoded in PC-port protocol mode before writing.
            byte[] toSend = packet.ToBytes(SolvavoProtocolMode.PCPort).ToArray();
            Log("Sending {0} packet to {1}: {2}", packet.Command, packet.ReceiverAddress, StringUtil.ToHexString(toSend));
            port.Write(toSend, 0, toSend.Length);
            // The 30 ms pause sits between the write and dropping RTS; at 19200 baud that is
            // roughly 57 bytes of line time.
            Thread.Sleep(30);

            Log("Clearing RTS");
            port.RtsEnable = false; // now listen for response
        }

        /// <summary>
        /// Polls 50 times at 10 ms, about 500 ms, and logs each non-empty chunk as its own line
        /// without parsing. A reply split across polls therefore shows up as several log lines.
        /// </summary>
        private void ReadResponse(SerialPort port)
        {
            for (int i = 0; i < 50; i++)
            {
                byte[] response = port.ReadExistingBytes();
                if (response.Length != 0)
                {
                    Log("Received bytes: " + StringUtil.ToHexString(response));
                }
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        private void RunTest()
        {
            string comPort = comPortSelector.SelectedPort;

            Log("Available ports:");
            // The port list is logged before the open attempt, whichever port is selected.
            Dictionary<string, string> ports = ComPortIdentificationService.GetDescriptions();
            foreach (KeyValuePair<string, string> portDesc in ports)
            {
                string name = portDesc.Key;
                string desc = portDesc.Value;
                Log("  {0} ({1})", name, desc);
            }


            Log("Connecting to {0}", comPort);
            Application.DoEvents();
            SerialPort port;
            // If the constructor or Open throws, the error is logged and the test ends without
            // touching the port.
            try
            {
                port = new SerialPort(comPort, 19200);
                port.Open();
            }
            catch (Exception x)
            {
                Log("Error opening port: ");
                Log(x.ToString());
                return;
            }

            Log("Port opened");
            // The port is closed however the test ends, so Begin Test can be pressed again.
            using (port)
            {
                RunTestOnPort(port);
            }
        }

        /// <summary>
        /// Samples CTS ten times in each of three phases, about 100 ms each: as opened, with RTS
        /// set, and with RTS cleared.
        /// </summary>
        private void RunTestOnPort(SerialPort port)
        {
            Application.DoEvents();

            for (int i = 0; i < 10; i++)
            {
                Log("CTS state: {0}", port.CtsHolding);
                Thread.Sleep(10);
                Application.DoEvents();
            }

            Log("Setting RTS");
            port.RtsEnable = true;
            for (int i = 0; i < 10; i++)
            {
                Log("CTS state: {0}", port.CtsHolding);
                Thread.Sleep(10);
                Application.DoEvents();
            }

            Log("Clearing RTS");
            port.RtsEnable = false;
            for (int i = 0; i < 10; i++)
            {
                Log("CTS state: {0}", port.CtsHolding);
                Thread.Sleep(10);
                Application.DoEvents();
            }

            MessageBox.Show("Please plug in your hand controller, and press the IN or OUT button for 1 second. Click OK when finished.",
                "Hand control");

            // Collects whatever the hand controller sent while the modal message box was open.
            byte[] data = port.ReadExistingBytes();
            Log("Read {0} bytes: {1}", data.Length, StringUtil.ToHexString(data));


            SetRts(port);

            // send GET_VERSION to focuser
            SolvavoPacket p = new SolvavoPacket(SolvavoAddress.Computer, SolvavoAddress.FocusAndTemp, SolvavoCommand.GET_VERSION);
            Send(p, port);
            ReadResponse(port);

            SetRts(port);
            // send GET_VERSION to rotator
            p = new SolvavoPacket(SolvavoAddress.Computer, SolvavoAddress.RotatorAndFan, SolvavoCommand.GET_VERSION);
            Send(p, port);
            ReadResponse(port);


            DialogResult result = MessageBox.Show("Click OK to slowly begin moving focuser out. Click cancel to skip", 
                "Move focuser", 
                MessageBoxButtons.OKCancel);

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                Log("Moving focuser out...");
                SetRts(port);

                // pull focuser out
                p = new SolvavoPacket(SolvavoAddress.Computer, SolvavoAddress.FocusAndTemp, SolvavoCommand.MTR_PMSLEW_RATE, new byte[] { 0x08 });
                Send(p, port);
                ReadResponse(port);

                DialogResult focuserResult = MessageBox.Show("Is focuser moving out slowly?", "Moving", MessageBoxButtons.YesNo);
                Log("Is focuser moving response: {0}", focuserResult);

                // The 0x00 slew payload is sent whatever the user answered.
                Log("Trying to stop focuser...");
                SetRts(port);
                p = new SolvavoPacket(SolvavoAddress.Computer, SolvavoAddress.FocusAndTemp, SolvavoCommand.MTR_PMSLEW_RATE, new byte[] { 0x00 });
                Send(p, port);
                ReadResponse(port);
            }
            else
            {
                Log("Not running focuser movement test");
            }

            Log("Test complete. Please copy results and send to ZenbeTro Instruments");
        }

        /// <summary>
        /// Exceptions thrown by the test itself are logged, not shown; the using block in RunTest
        /// has already closed the port.
        /// </summary>
        private void buttonBeginTest_Click(object sender, EventArgs e)
        {
            try
            {
                RunTest();
            }
            catch (Exception x)
            {
                Log("Error running test:");
                Log(x.ToString());
            }
        }

        /// <summary>
        /// Runs every 10 ms, as set in InitializeComponent, but does nothing.
        /// </summary>
        private void timerRefresh_Tick(object sender, EventArgs e)
        {
        }
    }
}
