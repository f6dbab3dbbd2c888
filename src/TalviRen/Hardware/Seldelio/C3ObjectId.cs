/*
 * Identifies a drive object by a 16-bit index, stored as separate high and low bytes, and an 8-bit
 * subindex. Its value equality lets ids serve as dictionary keys.
 */
using System;

namespace TalviRen.Hardware.Seldelio
{
    public class C3ObjectId
    {
        /// <summary>
        /// Parses decimal text such as "1234.5" into index 1234 and subindex 5. With no dot the
        /// subindex is 0.
        /// </summary>
        public C3ObjectId(string idString)
        {
            string[] tokens = idString.Split('.');
            Index = ushort.Parse(tokens[0]);
            if (tokens.Length < 2) {
                Subindex = 0;
            } else {
                Subindex = byte.Parse(tokens[1]);
            }
        }

        public C3ObjectId(ushort index, byte subindex)
        {
            Index = index;
            Subindex = subindex;
        }

        public C3ObjectId(byte indexHi, byte indexLo, byte subindex)
        {
            IndexHi = indexHi;
            IndexLo = indexLo;
            Subindex = subindex;
        }

        public byte IndexHi { get; set; }

        public byte IndexLo { get; set; }

        public byte Subindex { get; set; }

        /// <summary>
        /// Joins or splits the two stored bytes with the high byte first: 0x1234 sets IndexHi to
        /// 0x12 and IndexLo to 0x34.
        /// </summary>
        public ushort Index {
            get {
                return (ushort) ( IndexHi << 8 | IndexLo );
            }
            set {
                IndexHi = (byte) (value >> 8);
                IndexLo = (byte) (value & 0xff);
            }
        }

        public override string ToString()
        {
            return string.Format("{0}.{1}", Index, Subindex);
        }

        public override int GetHashCode()
        {
            // Distinct index and subindex pairs give distinct hashes, since the subindex fits in
            // the low 8 bits and the index is shifted above bit 16.
            return Index << 16 | Subindex;
        }

        public override bool Equals(object obj)
        {
            C3ObjectId other = obj as C3ObjectId;
            if (other == null)
                return false;
            return Index == other.Index && Subindex == other.Subindex;
        }
    }
}
