/*
 * Contract for a disposable packet session: connect to a named COM port, exchange packets with
 * retries, and report sent and retry counters and the read timeout.
 */
using System;
using System.IO.Ports;

namespace TalviRen.Hardware.Solvavo
{
    public interface ISolvavoCommSession : IDisposable
    {
        void Connect(string comPortName);
        void Disconnect();
        SolvavoPacket SendReceiveRetry(SolvavoAddress receiverAddress, SolvavoCommand command, int expectedResponsePayloadSizes, params byte[] dataBytes);
        /// <summary>
        /// This overload accepts several allowed response payload sizes, while the one above takes
        /// a single size.
        /// </summary>
        SolvavoPacket SendReceiveRetry(SolvavoAddress receiverAddress, SolvavoCommand command, int[] expectedResponsePayloadSizes, params byte[] dataBytes);
        bool IsConnected { get; }
        int NumPacketsSent { get; }
        int  TotalRetries { get; }
        int PacketReadTimeoutMsec { get; set; }
   }
}
