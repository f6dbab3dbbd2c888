/*
 * Covers the Solvavo hardware path from bytes to window: packet framing, the serial port wrapper
 * over pseudo-terminals, port listing and the port selector control. It also runs the diagnostics
 * form against SolvavoBoards answering on the far end of a socat pty pair. DiagnosticsWindowTests
 * reads the form's private controls by reflection. While each PerformClick blocks inside a modal
 * message box, a WinForms timer on the same UI thread answers those boxes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SolvavoUnit;
using TalvaViknostics;
using TalviRen.Hardware.Solvavo;
using TalviRen.Serial;
using TalviRen.Serial.Mono;
using TalviRen.ServiceThreads;
using TalviRen.UserControls;
using Xunit;

namespace TalviRen.Tests
{
    /// <summary>
    /// A socat pseudo-terminal pair: A and B are the two ends.
    /// </summary>
    public sealed class PtyPair : IDisposable
    {
        /// <summary>
        /// socat owns both pseudo-terminals for the life of the pair; A and B are symbolic links it
        /// creates inside _dir.
        /// </summary>
        private readonly Process _socat;
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "talviren-pty-" + Guid.NewGuid().ToString("N"));

        public PtyPair()
        {
            Directory.CreateDirectory(_dir);
            A = Path.Combine(_dir, "a");
            B = Path.Combine(_dir, "b");
            // raw and echo=0 pass bytes through unchanged and never echo them back to the writer;
            // link= has socat create the two symlinks.
            _socat = Process.Start(new ProcessStartInfo("socat", string.Format("pty,raw,echo=0,link={0} pty,raw,echo=0,link={1}", A, B))
            {
                UseShellExecute = false
            });
            // Polls every 20 ms for up to 10 seconds until both links exist; if time runs out the
            // constructor returns anyway and a later open fails.
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (!(File.Exists(A) && File.Exists(B)) && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(20);
            }
        }

        public string A { get; private set; }
        public string B { get; private set; }

        public void Dispose()
        {
            if (!_socat.HasExited)
            {
                _socat.Kill();
            }
            // Waits for socat to exit before the folder holding its links is deleted.
            _socat.WaitForExit();
            Directory.Delete(_dir, true);
        }
    }

    public class SolvavoPacketTests
    {
        [Fact]
        public void FramesPacketsForThePcPort()
        {
            var version = new SolvavoPacket(SolvavoAddress.Computer, SolvavoAddress.FocusAndTemp, SolvavoCommand.GET_VERSION);
            // The PC-port framing of GET_VERSION to FocusAndTemp; the diagnostics run expects
            // these same bytes in its log.
            Assert.Equal("3B 03 20 12 FE CD", StringUtil.ToHexString(version.ToBytes(SolvavoProtocolMode.PCPort)));
            var slew = new SolvavoPacket(SolvavoAddress.Computer, SolvavoAddress.FocusAndTemp, SolvavoCommand.MTR_PMSLEW_RATE, new byte[] { 0x08 });
            // A one-byte payload makes the frame one byte longer; the diagnostics run logs these
            // same bytes for MTR_PMSLEW_RATE.
            Assert.Equal("3B 04 20 12 24 08 9E", StringUtil.ToHexString(slew.ToBytes(SolvavoProtocolMode.PCPort)));
            Assert.Equal(SolvavoCommand.MTR_PMSLEW_RATE, slew.Command);
            Assert.Equal(SolvavoAddress.FocusAndTemp, slew.ReceiverAddress);
            // Framing for HandControlPassthru is refused, and the message names the mode.
            var x = Assert.Throws<ArgumentException>(() => version.ToBytes(SolvavoProtocolMode.HandControlPassthru));
            Assert.Contains("HandControlPassthru", x.Message);
        }
    }

    public class SerialPortTests
    {
        [Fact]
        public void PseudoTerminalCarriesBytesBothWays()
        {
            using (var pair = new PtyPair())
            using (var a = new SerialPort(pair.A, 19200))
            using (var b = new SerialPort(pair.B))
            {
                a.Open();
                b.Open();
                // A freshly opened port with nothing sent returns an empty array rather than
                // blocking.
                Assert.Empty(b.ReadExistingBytes());
                // Offset 1, count 3 sends only 1, 2, 3; the 9s on either side must not arrive.
                a.Write(new byte[] { 9, 1, 2, 3, 9 }, 1, 3);
                Thread.Sleep(100);
                Assert.Equal(new byte[] { 1, 2, 3 }, b.ReadExistingBytes());
                // The previous read drained everything waiting.
                Assert.Empty(b.ReadExistingBytes());

                // A pseudo-terminal has no modem lines.
                b.RtsEnable = true;
                Assert.True(b.RtsEnable);
                Assert.False(b.CtsHolding);

                var again = new SerialPort(pair.A);
                // A second open of an already open device fails; once a closes, the same path
                // opens again.
                Assert.Throws<UnauthorizedAccessException>(() => again.Open());
                a.Close();
                again.Open();
                again.Close();
            }
        }

        [Fact]
        public void OpeningAMissingPortFails()
        {
            // A missing device fails at Open with IOException, while reading from a port that was
            // never opened gives InvalidOperationException.
            Assert.Throws<IOException>(() => new SerialPort("/nonexistent/tty").Open());
            Assert.Throws<InvalidOperationException>(() => new SerialPort("/nonexistent/tty").ReadExistingBytes());
        }

        [Fact]
        public void PortListingMatchesTheDevices()
        {
            var names = SerialPort.GetPortNames();
            // ListPorts returns exactly the same set of names, each keyed by its own Name, and no
            // identification descriptions are returned.
            Assert.All(names, n => Assert.StartsWith("/dev/tty", n));
            var ports = ListPorts.GetSerialPorts();
            Assert.Equal(names.OrderBy(n => n), ports.Keys.OrderBy(n => n));
            Assert.All(ports, p => Assert.Equal(p.Key, p.Value.Name));
            Assert.Empty(ComPortIdentificationService.GetDescriptions());
        }

        [Fact]
        public void PortSelectorKeepsTheTypedPortAndListsPorts()
        {
            using (var form = new Form())
            {
                var selector = new ucComPortSelector();
                form.Controls.Add(selector);
                form.Show();
                // A typed name that is not a real port is kept, and RefreshPorts does not replace
                // it.
                selector.SelectedPort = "/tmp/not-a-port";
                Assert.Equal("/tmp/not-a-port", selector.SelectedPort);
                selector.RefreshPorts();
                Assert.Equal("/tmp/not-a-port", selector.SelectedPort);
                var combo = selector.Controls.OfType<ComboBox>().Single();
                // The combo box lists exactly GetPortNames, in the same order.
                Assert.Equal(SerialPort.GetPortNames(), combo.Items.Cast<string>().ToArray());
            }
        }
    }

    public class DiagnosticsWindowTests
    {
        private static object Field(object target, string name)
        {
            // Reads a private instance field by name; with a wrong name GetField returns null and
            // the GetValue call throws.
            return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        /// <summary>
        /// Presses Begin Test twice in one window, answering each message box in turn with the
        /// given results.
        /// </summary>
        private static string RunTest(string portName, params DialogResult[] answers)
        {
            using (var form = new TalvaViknosticsForm())
            {
                form.Show();
                ((ucComPortSelector)Field(form, "comPortSelector")).SelectedPort = portName;
                int answered = 0;
                // Ticks every 100 ms on the UI thread; a message box's modal loop keeps
                // dispatching them, so answers arrive while PerformClick is still blocked.
                var timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    // The open message box is any visible modal form other than the diagnostics
                    // window; setting its DialogResult closes it with that answer.
                    var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form && f.Visible && f.Modal);
                    if (box != null && answered < answers.Length)
                    {
                        box.DialogResult = answers[answered++];
                    }
                };
                timer.Start();
                ((Button)Field(form, "buttonBeginTest")).PerformClick();
                ((Button)Field(form, "buttonBeginTest")).PerformClick();
                timer.Stop();
                // Every supplied answer must have been consumed by a box.
                Assert.Equal(answers.Length, answered);
                return ((TextBox)Field(form, "textBoxLog")).Text;
            }
        }

        [Fact]
        public void DiagnosticsRunAgainstTheStandInUnit()
        {
            using (var pair = new PtyPair())
            {
                var boards = new SolvavoBoards(pair.A);
                boards.Log += s => { };
                boards.Start();
                try
                {
                    // Five answers cover the message boxes of both runs, in the order the window
                    // raises them.
                    var log = RunTest(pair.B, DialogResult.OK, DialogResult.OK, DialogResult.Yes, DialogResult.OK, DialogResult.Cancel);
                    Assert.True(log.Contains("Connecting to " + pair.B), log);
                    Assert.True(log.Contains("Port opened"), log);
                    Assert.True(log.Contains("CTS state: False"), log);
                    Assert.True(log.Contains("Read 0 bytes:"), log);
                    Assert.True(log.Contains("Sending GET_VERSION packet to FocusAndTemp: 3B 03 20 12 FE CD"), log);
                    Assert.True(log.Contains("Sending GET_VERSION packet to RotatorAndFan: 3B 03 20 13 FE CC"), log);
                    Assert.True(log.Contains("Received bytes: 3B 05 12 20 FE 07 02 C2"), log);
                    Assert.True(log.Contains("Received bytes: 3B 05 13 20 FE 07 03 C0"), log);
                    Assert.True(log.Contains("Sending MTR_PMSLEW_RATE packet to FocusAndTemp: 3B 04 20 12 24 08 9E"), log);
                    Assert.True(log.Contains("Received bytes: 3B 03 12 20 24 A7"), log);
                    Assert.True(log.Contains("Is focuser moving response: Yes"), log);
                    Assert.True(log.Contains("Not running focuser movement test"), log);
                    // Splitting on the phrase gives one more piece than there are occurrences, so
                    // this demands exactly two completions, one per click.
                    Assert.Equal(2, log.Split(new[] { "Test complete" }, StringSplitOptions.None).Length - 1);
                    Assert.False(log.Contains("Error"), log);
                }
                finally
                {
                    boards.Stop();
                }
            }
        }

        [Fact]
        public void AMissingPortStopsTheRun()
        {
            // No answers: a port that cannot open raises no message box, and the run stops before
            // 'Port opened' or 'Test complete'.
            var log = RunTest("/nonexistent/tty");
            Assert.True(log.Contains("Error opening port:"), log);
            Assert.False(log.Contains("Port opened"), log);
            Assert.False(log.Contains("Test complete"), log);
        }
    }
}
