// Stand-in for a SOLVAVO unit (the focuser 0x12 and rotator 0x13 boards on the bus), a device
// that is not here. It opens one end of a serial line (such as a socat pseudo-terminal pair),
// checks each 3B packet's checksum, and answers packets addressed to its boards: GET_VERSION
// with a version payload and MTR_PMSLEW_RATE with an acknowledgement, as packets from the board
// to the Computer (0x20) in the same framing. It prints what it receives. No motor is moved.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TalviRen;
using TalviRen.Hardware.Solvavo;
using TalviRen.Serial.Mono;

namespace SolvavoUnit
{
    public class SolvavoBoards
    {
        private static readonly Dictionary<SolvavoAddress, byte[]> Versions = new Dictionary<SolvavoAddress, byte[]>
        {
            { SolvavoAddress.FocusAndTemp, new byte[] { 7, 2 } },
            { SolvavoAddress.RotatorAndFan, new byte[] { 7, 3 } }
        };

        private readonly SerialPort _port;
        private readonly List<byte> _received = new List<byte>();
        private volatile bool _stop;
        private Thread _thread;

        public SolvavoBoards(string portName)
        {
            _port = new SerialPort(portName, 19200);
        }

        public event Action<string> Log = Console.WriteLine;

        public void Start()
        {
            _port.Open();
            _thread = new Thread(Run) { IsBackground = true };
            _thread.Start();
        }

        public void Stop()
        {
            _stop = true;
            _thread.Join();
            _port.Close();
        }

        private void Run()
        {
            while (!_stop)
            {
                var bytes = _port.ReadExistingBytes();
                if (bytes.Length > 0)
                {
                    Log("Received bytes: " + StringUtil.ToHexString(bytes));
                    _received.AddRange(bytes);
                    HandlePackets();
                }
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Takes each whole packet off the front of the buffer; bytes before a 3B are dropped.
        /// </summary>
        private void HandlePackets()
        {
            while (true)
            {
                int start = _received.IndexOf(SolvavoPacket.StartOfMessage);
                if (start < 0)
                {
                    _received.Clear();
                    return;
                }
                _received.RemoveRange(0, start);
                if (_received.Count < 2 || _received.Count < _received[1] + 3)
                {
                    return;
                }
                int length = _received[1];
                var packet = _received.Take(length + 3).ToArray();
                _received.RemoveRange(0, length + 3);
                if (length < 3)
                {
                    Log("Dropped packet with bad length " + length);
                    continue;
                }

                int sum = packet.Skip(1).Sum(b => b);
                if ((sum & 0xFF) != 0)
                {
                    Log("Dropped packet with bad checksum: " + StringUtil.ToHexString(packet));
                    continue;
                }
                var receiver = (SolvavoAddress)packet[3];
                var command = (SolvavoCommand)packet[4];
                Log(string.Format("Packet from {0} to {1}: {2}", (SolvavoAddress)packet[2], receiver, command));
                if (Versions.ContainsKey(receiver))
                {
                    Reply(receiver, command);
                }
            }
        }

        private void Reply(SolvavoAddress board, SolvavoCommand command)
        {
            byte[] data;
            if (command == SolvavoCommand.GET_VERSION)
            {
                data = Versions[board];
            }
            else if (command == SolvavoCommand.MTR_PMSLEW_RATE)
            {
                data = new byte[0];
            }
            else
            {
                return;
            }
            // Give the PC time to turn the half-duplex line round to listening.
            Thread.Sleep(5);
            var reply = new SolvavoPacket(board, SolvavoAddress.Computer, command, data).ToBytes(SolvavoProtocolMode.PCPort).ToArray();
            _port.Write(reply, 0, reply.Length);
            Log("Sent reply: " + StringUtil.ToHexString(reply));
        }
    }
}
