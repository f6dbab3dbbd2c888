namespace TalviRen.Hardware.Seldelio
{
    /// <summary>
    /// Running 16-bit CRC of Compax3 binary telegrams (the drive manual's CCITT table algorithm):
    /// it starts at 0, and each byte is shifted in as crc = ((crc &lt;&lt; 8) | b) ^ table[crc &gt;&gt; 8]
    /// with the CCITT table for the polynomial 0x1021.
    /// </summary>
    public class Crc16
    {
        private static readonly ushort[] Table = MakeTable();

        private ushort _crc;

        private static ushort[] MakeTable()
        {
            var table = new ushort[256];
            for (int i = 0; i < 256; i++)
            {
                int value = i << 8;
                for (int bit = 0; bit < 8; bit++)
                {
                    value = (value & 0x8000) != 0 ? (value << 1) ^ 0x1021 : value << 1;
                }
                table[i] = (ushort)value;
            }
            return table;
        }

        public ushort Crc
        {
            get { return _crc; }
        }

        public byte HighByte
        {
            get { return (byte)(_crc >> 8); }
        }

        public byte LowByte
        {
            get { return (byte)_crc; }
        }

        public void AddByte(byte b)
        {
            _crc = (ushort)(((_crc << 8) | b) ^ Table[_crc >> 8]);
        }

        public void AddBytes(byte[] bytes)
        {
            foreach (var b in bytes)
            {
                AddByte(b);
            }
        }
    }
}
