/*
 * Sequential-layout struct holding a flags word and counts of input and output bytes.
 */
using System.Runtime.InteropServices;

namespace TalviRen.Serial.Mono
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct CommStat
    {
        public uint flags;
        public uint BytesIn;
        public uint BytesOut;
    }
}
