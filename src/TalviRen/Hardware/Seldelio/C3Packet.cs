/*
 * Represents one packet of the drive's serial protocol, either built for sending through the
 * static Create methods or assembled from received bytes one at a time. A binary packet has a
 * start code giving its type, a length byte holding the data count minus one, the data, and a
 * two-byte CRC sent high byte first. An ASCII packet is plain characters ended by a carriage
 * return. Receiving code calls AddByte for each byte until IsPacketFinished, checks HasGoodCrc on
 * binary packets, and then reads the typed data properties. ToBytes produces the wire form, and
 * ToString gives a readable summary with object descriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TalviRen.Hardware.Seldelio
{
    public class C3Packet
    {
        ////////////////////////////////////////////////////////////////////////
        //
        // INTERNAL DATA
        //
        /// <summary>
        /// Just for diagnostic purposes -- all bytes that have been fed into this
        /// object so far. May be incomplete.
        /// </summary>
        public List<byte> ReceivedBytes = new List<byte>();

        /// <summary>
        /// These fields hold the parser state for AddByte. Each _saw flag marks a stage already
        /// passed, and the stages run in order: type, length, data, CRC high, CRC low.
        /// </summary>
        private bool _sawPacketType = false;
        private bool _sawCarriageReturn = false;
        private List<byte> _data = new List<byte>();
        private bool _sawDataLength = false;
        private int _dataLength = 0;
        private bool _sawCrcHi = false;
        private byte _crcHi = 0;
        private bool _sawCrcLo = false;
        private byte _crcLo = 0;
        /// <summary>
        /// Accumulates a CRC over the received start byte, length byte and data, but never over the
        /// CRC bytes, so it can be compared with ReceivedCrc.
        /// </summary>
        private Crc16 _crcTracker = new Crc16();

        ////////////////////////////////////////////////////////////////////////
        //
        // FACTORY METHODS
        //
        public C3Packet()
        {
        }

        /// <summary>
        /// Packets built here never pass through AddByte. Their parse flags stay false, so
        /// IsPacketFinished is false and ReceivedCrc throws for them. ToBytes computes a fresh CRC
        /// instead.
        /// </summary>
        static public C3Packet CreateBinaryPacket(C3PacketType type, IEnumerable<byte> data)
        {
            var d = new C3Packet {
                PacketType = type,
            };
            d._data.AddRange(data);
            d._dataLength = d._data.Count;
            return d;
        }

        /// <summary>
        /// Create a packet to request object values from the drive.
        /// </summary>
        /// <param name="objects">Objects to request.</param>
        static public C3Packet CreateReadObjectPacket(params C3ObjectId[] objects)
        {
            // Each requested object becomes three data bytes: index high, index low, then
            // subindex.
            return CreateBinaryPacket(C3PacketType.ReadObject, FlattenObjectList(objects));
        }

        static public C3Packet CreateReadResponsePacket(byte[] responseBytes)
        {
            return CreateBinaryPacket(C3PacketType.ReadResponse, responseBytes);
        }

        /// <summary>
        /// Create a packet to write object values to the drive.
        /// </summary>
        static public C3Packet CreateWriteObjectPacket(C3ObjectId objectId, IEnumerable<byte> valueBytes)
        {
            var d = new List<byte>();
            d.Add(objectId.IndexHi);
            d.Add(objectId.IndexLo);
            d.Add(objectId.Subindex);
            d.AddRange(valueBytes);
            return CreateBinaryPacket(C3PacketType.WriteObject, d);
        }

        static public C3Packet CreatePosAckPacket()
        {
            return CreateBinaryPacket(C3PacketType.PosAck, new byte[] { 0, 0 });
        }

        static public C3Packet CreateNegAckPacket(byte errorHi, byte errorLo)
        {
            return CreateBinaryPacket(C3PacketType.NegAck, new byte[] { errorHi, errorLo });
        }

        private static List<byte> FlattenObjectList(C3ObjectId[] objects)
        {
            var d = new List<byte>();
            foreach (var obj in objects)
            {
                d.Add(obj.IndexHi);
                d.Add(obj.IndexLo);
                d.Add(obj.Subindex);
            }
            return d;
        }

        /// <summary>
        /// Feed all received bytes into this method, then call IsPacketFinished.
        /// </summary>
        public void AddByte(byte b)
        {
            ReceivedBytes.Add(b);

            if (!_sawPacketType)
            {
                // The first byte fixes the packet type. For ASCII it is also the first character,
                // which ParseStartCode stores.
                ParseStartCode(b);
                _crcTracker.AddByte(b);
                _sawPacketType = true;
            }
            else if (PacketType == C3PacketType.Ascii)
            {
                // Any byte after the carriage return throws. The carriage return itself is not
                // stored in the data.
                if (_sawCarriageReturn)
                {
                    throw new Exception("Tried to add byte to already-completed ASCII packet");
                }
                if (b == 13) // CR 0x0D
                {
                    _sawCarriageReturn = true;
                }
                else
                {
                    _data.Add(b);
                }
            }
            else // binary
            {
                if (!_sawDataLength)
                {
                    // The length byte counts data bytes minus one, so 0 means one byte and 2 means
                    // three bytes, which is one object id. At most 256 data bytes are possible.
                    _dataLength = b + 1;
                    _crcTracker.AddByte(b);
                    _sawDataLength = true;
                }
                else if (_data.Count < _dataLength)
                {
                    _data.Add(b);
                    _crcTracker.AddByte(b);
                }
                else if (!_sawCrcHi)
                {
                    _crcHi = b;
                    _sawCrcHi = true;
                    // don't feed CRC into CRC tracker!
                }
                else if (!_sawCrcLo)
                {
                    _crcLo = b;
                    _sawCrcLo = true;
                    // don't feed CRC into CRC tracker!
                }
                else
                {
                    throw new Exception("Tried to add byte to already-completed packet");
                }
            }
        }

        public bool IsPacketFinished
        {
            get
            {
                // Before any byte this is false. ASCII packets finish at the carriage return, and
                // binary packets finish after the low CRC byte.
                if (!_sawPacketType)
                {
                    return false;
                }
                else if (PacketType == C3PacketType.Ascii)
                {
                    return _sawCarriageReturn;
                }
                else // binary
                {
                    return _sawCrcLo;
                }
            }
        }

        public ushort ReceivedCrc
        {
            get
            {
                // High byte times 256 plus the low byte, so 0x12 then 0x34 gives 0x1234.
                if (_sawCrcHi && _sawCrcLo)
                {
                    return (ushort) ( (_crcHi << 8) | (_crcLo << 0) );
                }
                else
                {
                    throw new Exception("Cannot retrieve CRC of incomplete or ASCII packet");
                }
            }
        }

        public ushort CalculatedCrc
        {
            get
            {
                return _crcTracker.Crc;
            }
        }

        public bool HasGoodCrc
        {
            get
            {
                // ASCII packets carry no CRC, so asking throws. On an unfinished binary packet,
                // ReceivedCrc throws as well.
                if (PacketType == C3PacketType.Ascii)
                {
                    throw new Exception("Can't check CRC on ASCII packet");
                }
                return ReceivedCrc == CalculatedCrc;
            }
        }

        /////////////////////////////////////////////////////////////////////
        //
        // READ-WRITE DATA ACCESS
        //

        public string AsciiCommand
        {
            get
            {
                return Encoding.UTF8.GetString(_data.ToArray());
            }
        }

        public List<C3ObjectId> ReadObjects
        {
            get
            {
                // The data must be whole 3-byte groups. For example, 0x12 0x34 0x02 becomes index
                // 0x1234 with subindex 2.
                if (_data.Count % 3 != 0)
                {
                    throw new Exception("RdObj data array not divisible by 3");
                }
                var d = new List<C3ObjectId>();
                for (int i=0; i < _data.Count; i += 3)
                {
                    byte a = _data[i];
                    byte b = _data[i+1];
                    byte c = _data[i+2];
                    var id = new C3ObjectId(a, b, c);
                    d.Add(id);
                }
                return d;
            }
        }

        public C3ObjectId WriteObjectId
        {
            get
            {
                // Reads the first three data bytes as index high, index low and subindex. With
                // fewer bytes the indexer throws.
                byte a = _data[0];
                byte b = _data[1];
                byte c = _data[2];

                return new C3ObjectId(a, b, c);
            }
        }

        public List<byte> WriteObjectValue
        {
            get
            {
                // Returns everything after the three id bytes. With fewer than three data bytes,
                // GetRange throws.
                return _data.GetRange(3, _data.Count - 3);
            }
        }

        ////////////////////////////////////////////////////////////////////////
        //
        // PACKET INFORMATION
        //
        public C3PacketType PacketType { get; private set; }

        ////////////////////////////////////////////////////////////////////////
        //
        // SERIALIZE
        //
        public List<byte> ToBytes()
        {
            var d = new List<byte>();
            // ASCII goes out as its characters plus a carriage return, with no start code, length
            // or CRC.
            if (PacketType == C3PacketType.Ascii)
            {
                d.AddRange(_data);
                d.AddRange(Encoding.ASCII.GetBytes("\r"));
            }
            else
            {
                // The enum value cast to a byte is written as the start byte. The CRC then covers
                // the start byte, the length and the data, the same bytes AddByte feeds to its
                // tracker.
                d.Add((byte) PacketType);
                d.Add((byte) (_dataLength - 1));
                d.AddRange(_data);

                var crc = new Crc16();
                crc.AddBytes(d.ToArray());
                // High byte first, matching how ReceivedCrc puts the two bytes back together.
                d.Add(crc.HighByte);
                d.Add(crc.LowByte);
            }
            return d;
        }

        public override string ToString()
        {
            if (PacketType == C3PacketType.Ascii)
            {
                return string.Format("ASCII: {0}", Encoding.ASCII.GetString(_data.ToArray()));
            }
            else if (PacketType == C3PacketType.ReadObject)
            {
                var b = new StringBuilder();
                foreach (var id in ReadObjects)
                {
                    b.Append(id.ToString() + " (" + C3ObjectDescriptions.Get(id) + ")  ");
                }
                return string.Format("RdObj: {0}", b.ToString());
            }
            else if (PacketType == C3PacketType.WriteObject)
            {
                // When the value has 3 or 6 bytes, the first three are read high byte first into
                // n, so 00 01 02 gives 258. With 6 bytes, the next three go into pos. Any other
                // length leaves both at 0.
                int n = 0;
                int pos = 0;
                if (WriteObjectValue.Count == 3 || WriteObjectValue.Count == 6)
                {
                    n = (WriteObjectValue[0] << 16) + (WriteObjectValue[1] << 8) + (WriteObjectValue[2] << 0);
                }
                if (WriteObjectValue.Count == 6)
                {
                    pos = (WriteObjectValue[3] << 16) + (WriteObjectValue[4] << 8) + (WriteObjectValue[5] << 0);
                }
                return string.Format("WrObj: {0} ({1}) = {2} ({3}) [{4}, {5}]", WriteObjectId, 
                    C3ObjectDescriptions.Get(WriteObjectId), StringUtil.ToHexString(WriteObjectValue), 
                    StringUtil.ToPythonicEscapedString(WriteObjectValue.ToArray()), n, pos);
            }
            else if (PacketType == C3PacketType.ReadResponse)
            {
                // Decodes n and pos the same way as for WriteObject, but from the whole response
                // data, since there are no id bytes.
                int n = 0;
                int pos = 0;
                if (_data.Count == 3 || _data.Count == 6)
                {
                    n = (_data[0] << 16) + (_data[1] << 8) + (_data[2] << 0);
                }
                if (_data.Count == 6)
                {
                    pos = (_data[3] << 16) + (_data[4] << 8) + (_data[5] << 0);
                }
                return string.Format("RdRsp: {0} ({1}) [{2}, {3}]", 
                    StringUtil.ToHexString(_data), StringUtil.ToPythonicEscapedString(_data.ToArray()), n, pos);
            }
            else if (PacketType == C3PacketType.PosAck)
            {
                return string.Format("PosAk: {0}", StringUtil.ToHexString(_data));
            }
            else if (PacketType == C3PacketType.NegAck)
            {
                return string.Format("NegAk: {0}", StringUtil.ToHexString(_data));
            }
            else
            {
                return string.Format("(UNKNOWN PACKET TYPE)");
            }
        }

        private void ParseStartCode(byte b)
        {
            // The order of these checks matters: 0x05, 0x06 and 0x07 are below 0x80 and would
            // otherwise be taken as ASCII.
            if (b == 0x05)
            {
                PacketType = C3PacketType.ReadResponse;
            }
            else if (b == 0x06)
            {
                PacketType = C3PacketType.PosAck;
            }
            else if (b == 0x07)
            {
                PacketType = C3PacketType.NegAck;
            }
            else if (b == 0xD4)
            {
                PacketType = C3PacketType.WriteIec61131Block;
            }
            else if ((b & 0xF4) == 0xA4)
            {
                PacketType = C3PacketType.ReadObject;
            }
            else if ((b & 0xF4) == 0xC4)
            {
                PacketType = C3PacketType.WriteObject;
            }
            else if (b < 0x80)
            {
                PacketType = C3PacketType.Ascii;
                _data.Add(b);
            }
            else
            {
                // A byte of 0x80 or above that is outside these groups throws, which ends parsing
                // of this packet.
                throw new Exception("Unrecognized binary start code: {0}".Fmt(b));
            }
        }
    }
}
