// Stand-in for an ACR motion controller and the Compax3 drives on its Ethernet Powerlink (EPL)
// network: hardware that is not here. A TCP server on 127.0.0.1:5006 that speaks the binary host
// protocol as TalviRen's AcrTcpConnection uses it (requests padded to 4 bytes, little endian:
// 0x88/0x8A get long/float and 0x93 parameter address each answer 8 bytes echoing the header;
// 0x89/0x8B set long/float and 0x1C/0x1D set/clear bit answer nothing; 0x90 peek answers the
// header then the words). It keeps a parameter and bit store (bit n is bit n%32 of
// P(4096+n/32)), answers AcroBASIC text lines with a prompt, and plays the EPL nodes: setting bit
// 16642 (send) or 16643 (get) performs the SDO transfer that the SDO registers (P37378...)
// describe, including the Compax3 object tunnel through SDO 0x2200/0x2201, then sets the error
// code P37386 and clears the bit. A node it does not have never answers. A plain stand-in: no
// motion physics; parameters keep what is written to them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace AcrStandIn
{
    public class AcrServer
    {
        public const int Port = 5006;
        public const int SendViaSdoBit = 16642;
        public const int GetViaSdoBit = 16643;
        public const int SdoNodeId = 0x9202, SdoIndex = 0x9203, SdoSubindex = 0x9204, SdoDataType = 0x9205;
        public const int EplErrorCode = 0x920a, SdoData = 0x9290;
        public const int ObjectDoesNotExist = 0x06020000;
        public const string Prompt = "P00>";

        /// <summary>
        /// Parameter memory starts here; parameter p lives at MemoryBase + 4p.
        /// </summary>
        private const int MemoryBase = 0x40000;

        private readonly object _locker = new object();
        private readonly Dictionary<int, double> _parameters = new Dictionary<int, double>();
        private readonly List<string> _lines = new List<string>();
        private TcpListener _listener;

        public AcrServer()
        {
            Nodes = new Dictionary<int, EplNode> { { 1, new EplNode() }, { 2, new EplNode() } };
        }

        /// <summary>
        /// The EPL nodes (Compax3 drives) by node id.
        /// </summary>
        public Dictionary<int, EplNode> Nodes { get; private set; }

        /// <summary>
        /// Text lines and control characters received, oldest first.
        /// </summary>
        public List<string> ReceivedLines
        {
            get { lock (_locker) { return _lines.ToList(); } }
        }

        public double this[int parameter]
        {
            get { lock (_locker) { double v; return _parameters.TryGetValue(parameter, out v) ? v : 0; } }
            set { lock (_locker) { _parameters[parameter] = value; } }
        }

        public bool GetBit(int bit)
        {
            return (((int)this[4096 + bit / 32] >> (bit % 32)) & 1) == 1;
        }

        public void Start()
        {
            _listener = new TcpListener(IPAddress.Loopback, Port);
            _listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            _listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Stop();
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            var text = new StringBuilder();
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    byte[] word;
                    while ((word = ReadExactly(stream, 4)) != null)
                    {
                        if (word[0] == 0 && word[1] >= 0x88 && word[1] <= 0x93)
                        {
                            HandleBinary(stream, word);
                        }
                        else if ((word[0] == 0x1C || word[0] == 0x1D) && word[3] == 0)
                        {
                            SetBit(BitConverter.ToUInt16(word, 1), word[0] == 0x1C);
                        }
                        else
                        {
                            HandleText(stream, word, text);
                        }
                    }
                }
                catch (Exception)
                {
                    // The client went away, perhaps in the middle of a request.
                }
            }
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    return null;
                }
                read += n;
            }
            return buffer;
        }

        private void HandleBinary(Stream stream, byte[] header)
        {
            int parameter = BitConverter.ToUInt16(header, 2);
            var reply = new List<byte>(header);
            switch (header[1])
            {
                case 0x88:
                    reply.AddRange(BitConverter.GetBytes((int)this[parameter]));
                    break;
                case 0x8A:
                    reply.AddRange(BitConverter.GetBytes((float)this[parameter]));
                    break;
                case 0x89:
                    this[parameter] = BitConverter.ToInt32(ReadExactly(stream, 4), 0);
                    return;
                case 0x8B:
                    this[parameter] = BitConverter.ToSingle(ReadExactly(stream, 4), 0);
                    return;
                case 0x93:
                    reply.AddRange(BitConverter.GetBytes(MemoryBase + 4 * parameter));
                    break;
                case 0x90:
                    var address = ReadExactly(stream, 4);
                    reply.AddRange(address);
                    int first = (BitConverter.ToInt32(address, 0) - MemoryBase) / 4;
                    for (int i = 0; i < header[3]; i++)
                    {
                        // Type 0 is long, others float.
                        reply.AddRange(header[2] == 0 ? BitConverter.GetBytes((int)this[first + i]) : BitConverter.GetBytes((float)this[first + i]));
                    }
                    break;
                default:
                    return;
            }
            stream.Write(reply.ToArray(), 0, reply.Count);
        }

        /// <summary>
        /// Collects text; each completed line, and each Ctrl+X or Ctrl+Y, is recorded and answered
        /// with the prompt.
        /// </summary>
        private void HandleText(Stream stream, byte[] word, StringBuilder text)
        {
            foreach (var b in word.Where(b => b != 0))
            {
                string done = null;
                if (b == 0x18 || b == 0x19)
                {
                    done = ((char)b).ToString();
                }
                else if (b == '\n')
                {
                    done = text.ToString().TrimEnd('\r');
                    text.Length = 0;
                }
                else
                {
                    text.Append((char)b);
                }
                if (done != null)
                {
                    lock (_locker)
                    {
                        _lines.Add(done);
                    }
                    var reply = Encoding.ASCII.GetBytes("\r\n" + Prompt);
                    stream.Write(reply, 0, reply.Length);
                }
            }
        }

        private void SetBit(int bit, bool value)
        {
            lock (_locker)
            {
                int parameter = 4096 + bit / 32;
                int word = (int)this[parameter];
                word = value ? word | (1 << (bit % 32)) : word & ~(1 << (bit % 32));
                this[parameter] = word;
                if (value && (bit == SendViaSdoBit || bit == GetViaSdoBit))
                {
                    SdoTransfer(bit);
                }
            }
        }

        /// <summary>
        /// Runs the SDO transfer the registers describe on the addressed node.
        /// </summary>
        private void SdoTransfer(int bit)
        {
            EplNode node;
            if (!Nodes.TryGetValue((int)this[SdoNodeId], out node))
            {
                return;
            }
            int index = (int)this[SdoIndex], subindex = (int)this[SdoSubindex];
            var data = Enumerable.Range(0, 8).Select(i => (int)this[SdoData + i]).ToArray();
            int[] result = null;
            int error = bit == SendViaSdoBit ? node.Write(index, subindex, data) : node.Read(index, subindex, out result);
            for (int i = 0; result != null && i < result.Length; i++)
            {
                this[SdoData + i] = result[i];
            }
            this[EplErrorCode] = error;
            SetBit(bit, false);
        }
    }
}
