using System;
using System.Collections.Generic;

namespace TalviRen.Hardware.Solvavo
{
    /// <summary>
    /// One SOLVAVO bus packet: start byte 3B, length, source, destination, command, data and a
    /// checksum. Length counts source, destination, command and data; the checksum is the two's
    /// complement of the sum of the bytes from length to the last data byte.
    /// </summary>
    public class SolvavoPacket
    {
        public const byte StartOfMessage = 0x3B;

        public SolvavoPacket(SolvavoAddress sender, SolvavoAddress receiver, SolvavoCommand command, params byte[] data)
        {
            SenderAddress = sender;
            ReceiverAddress = receiver;
            Command = command;
            Data = data ?? new byte[0];
        }

        public SolvavoAddress SenderAddress { get; private set; }

        public SolvavoAddress ReceiverAddress { get; private set; }

        public SolvavoCommand Command { get; private set; }

        public byte[] Data { get; private set; }

        /// <summary>
        /// Wire bytes for the transport. Only the PC port framing is known; the hand-controller
        /// pass-through form is refused.
        /// </summary>
        public List<byte> ToBytes(SolvavoProtocolMode mode)
        {
            if (mode != SolvavoProtocolMode.PCPort)
            {
                throw new ArgumentException("Unsupported SOLVAVO protocol mode: " + mode, "mode");
            }

            var bytes = new List<byte> { StartOfMessage, (byte)(3 + Data.Length), (byte)SenderAddress, (byte)ReceiverAddress, (byte)Command };
            bytes.AddRange(Data);

            int sum = 0;
            for (int i = 1; i < bytes.Count; i++)
            {
                sum += bytes[i];
            }
            bytes.Add((byte)(-sum & 0xFF));
            return bytes;
        }
    }
}
