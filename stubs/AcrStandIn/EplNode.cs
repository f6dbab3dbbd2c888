// Part of the stand-in ACR controller (see AcrServer.cs): one Compax3 drive on the EPL network,
// with a small SDO object dictionary and the Compax3 object tunnel (SDO 0x2200 takes a command
// word, 0x03 read or 0x04 write, with the Compax3 index in the low 16 bits and the subindex in
// bits 16-23; 0x2201 gives the result words).
using System;
using System.Collections.Generic;

namespace AcrStandIn
{
    public class EplNode
    {
        /// <summary>
        /// Compax3 data types as the tunnel reports them.
        /// </summary>
        public const int I24 = 0x02, F24 = 0x03, I48 = 0x05, Real = 0x07;

        private readonly Dictionary<long, int[]> _sdoObjects = new Dictionary<long, int[]>();
        private int[] _tunnelResult = new int[8];

        public EplNode()
        {
            // Status word 1.
            _sdoObjects[Key(0x6041, 0)] = new[] { 0x0237 };
            Compax3 = new Dictionary<Tuple<int, int>, Tuple<int, double>>
            {
                { Tuple.Create(690, 1), Tuple.Create(Real, 12.25) },
                { Tuple.Create(690, 2), Tuple.Create(Real, -3.5) },
                { Tuple.Create(690, 3), Tuple.Create(Real, 0.75) },
                { Tuple.Create(690, 4), Tuple.Create(I24, 1500.0) },
                { Tuple.Create(690, 5), Tuple.Create(I24, 3.0) },
                { Tuple.Create(2190, 10), Tuple.Create(I24, 0.0) },
                { Tuple.Create(688, 19), Tuple.Create(F24, 0.25) },
                { Tuple.Create(683, 3), Tuple.Create(I48, 123456789012.0) }
            };
        }

        /// <summary>
        /// Compax3 objects by (index, subindex): data type and value.
        /// </summary>
        public Dictionary<Tuple<int, int>, Tuple<int, double>> Compax3 { get; private set; }

        private static long Key(int index, int subindex)
        {
            return ((long)index << 8) | (uint)subindex;
        }

        public int Read(int index, int subindex, out int[] result)
        {
            result = null;
            if (index == 0x2201)
            {
                result = _tunnelResult;
                return 0;
            }
            if (!_sdoObjects.TryGetValue(Key(index, subindex), out result))
            {
                return AcrServer.ObjectDoesNotExist;
            }
            return 0;
        }

        public int Write(int index, int subindex, int[] data)
        {
            if (index != 0x2200)
            {
                _sdoObjects[Key(index, subindex)] = (int[])data.Clone();
                return 0;
            }
            int command = (data[0] >> 24) & 0xFF;
            var key = Tuple.Create(data[0] & 0xFFFF, (data[0] >> 16) & 0xFF);
            Tuple<int, double> entry;
            if (!Compax3.TryGetValue(key, out entry))
            {
                return AcrServer.ObjectDoesNotExist;
            }
            if (command == 0x04)
            {
                Compax3[key] = Tuple.Create(entry.Item1, Decode(entry.Item1, data[1], data[2]));
            }
            else if (command == 0x03)
            {
                _tunnelResult = Encode(entry.Item1, entry.Item2);
            }
            else
            {
                return 0x05040001;
            }
            return 0;
        }

        /// <summary>
        /// Result words: type and length, then the value from the top bits down.
        /// </summary>
        private static int[] Encode(int type, double value)
        {
            var words = new int[8];
            switch (type)
            {
                case I24:
                    words[1] = (int)value << 8;
                    break;
                case F24:
                    words[1] = (int)Math.Round(value * 0xFFFFFF / 2) << 8;
                    break;
                case I48:
                    long raw = (long)value;
                    words[1] = (int)(raw >> 16);
                    words[2] = (int)((raw & 0xFFFF) << 16);
                    break;
                case Real:
                    double shifted = value < 0 ? value + 0x1000000 : value;
                    int intPart = (int)Math.Floor(shifted);
                    int fraction = (int)Math.Round((shifted - intPart) * 0x1000000) & 0xFFFFFF;
                    words[1] = (intPart << 8) | (fraction >> 16);
                    words[2] = (fraction & 0xFFFF) << 16;
                    break;
            }
            words[0] = type | ((type == I24 || type == F24 ? 3 : 6) << 16);
            return words;
        }

        private static double Decode(int type, int word1, int word2)
        {
            switch (type)
            {
                case I24:
                    return word1 >> 8;
                case F24:
                    return 2.0 * (word1 >> 8) / 0xFFFFFF;
                case Real:
                    double value = ((word1 >> 8) & 0xFFFFFF) + ((((word1 & 0xFF) << 16) | ((word2 >> 16) & 0xFFFF)) / (double)0x1000000);
                    return value >= 0x800000 ? value - 0x1000000 : value;
                default:
                    throw new NotSupportedException("Writing Compax3 type " + type);
            }
        }
    }
}
