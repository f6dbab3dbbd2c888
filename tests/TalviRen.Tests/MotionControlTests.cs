/*
 * Tests drive AcrController over TCP against an AcrServer that runs in the same process on
 * loopback. The tests can set and inspect the server's parameters, bits, received text lines and
 * node objects directly. One server is started per test class through AcrServerFixture, while each
 * test gets a fresh controller, connected in the constructor and disconnected in Dispose. Writes
 * get no reply, so tests call Sync, a read, before checking the server, and use WaitFor to poll
 * for text commands. Further tests cover connecting with no controller, a controller that closes
 * mid-read, and Compax3 telegram framing, CRC and object names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using AcrStandIn;
using TalviRen.ComWrappers;
using TalviRen.Hardware.Seldelio;
using TalviRen.Seldelio;
using Xunit;

namespace TalviRen.Tests
{
    /// <summary>
    /// xUnit creates this fixture once for all tests in MotionControlTests and disposes it after
    /// them, so the server and its stored values are shared across those tests.
    /// </summary>
    public sealed class AcrServerFixture : IDisposable
    {
        public AcrServerFixture()
        {
            Server = new AcrServer();
            Server.Start();
        }

        public AcrServer Server { get; private set; }

        public void Dispose()
        {
            Server.Stop();
        }
    }

    public class MotionControlTests : IClassFixture<AcrServerFixture>, IDisposable
    {
        private readonly AcrServer _server;
        private readonly AcrController _acr;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test opens its own connection to the
        /// shared server.
        /// </summary>
        public MotionControlTests(AcrServerFixture fixture)
        {
            _server = fixture.Server;
            _acr = new AcrController();
            _acr.Connect("127.0.0.1");
        }

        public void Dispose()
        {
            _acr.Disconnect();
        }

        [Fact]
        public void ConnectsAndDisconnects()
        {
            Assert.False(_acr.IsOffline);
            Assert.Equal("AcrTcp 1.0", _acr.ComAcrServerVersion);
            // A disconnected controller can connect again on the same object.
            _acr.Disconnect();
            Assert.True(_acr.IsOffline);
            _acr.Connect("127.0.0.1");
            Assert.False(_acr.IsOffline);
        }

        [Fact]
        public void ReadsAndWritesParametersAndBits()
        {
            _acr.SetParamInt(24600, -123456);
            Sync();
            // The server indexer reads the stored parameter without going through the controller.
            Assert.Equal(-123456, _server[24600]);
            _acr.SetParamFloat(AcrParameter.JogVelocitySetting(0), 2.5);
            Assert.Equal(2.5f, _acr.GetParamFloat(AcrParameter.JogVelocitySetting(0)));
            // GetParams returns every value as double, whether the parameter holds an int or a
            // float.
            Assert.Equal(new[] { -123456.0, 2.5 }, _acr.GetParams(24600, AcrParameter.JogVelocitySetting(0)));
            Assert.Equal(-123456, _acr.GetParamInt(24600));
            Assert.IsType<float>(_acr.GetParamRaw(AcrParameter.JogVelocitySetting(0)));
            // GetParamRaw keeps the float type, and GetParamsInt refuses a float parameter with
            // InvalidCastException rather than converting it.
            Assert.Throws<InvalidCastException>(() => _acr.GetParamsInt(AcrParameter.JogVelocitySetting(0)));
            // A range whose first and last index are equal yields exactly one entry.
            Assert.Equal(-123456.0, Assert.Single(_acr.GetParamsByIndex(24600, 24600)).Value);

            int parameter, position;
            AcrController.GetAcrBitParameterAndPosition(70, out parameter, out position);
            Assert.Equal(4098, parameter);
            Assert.Equal(6, position);

            _acr.SetBit(70, true);
            _acr.SetBit(71, false);
            Sync();
            Assert.True(_acr.GetBit(70));
            // The mask 3 << 6 keeps positions 6 and 7 of parameter 4098; the expected 1 << 6 means
            // only position 6 is set among them.
            Assert.Equal(1 << 6, (int)_server[4098] & (3 << 6));
            // GetBits returns results in request order and allows repeats; GetBitsByIndex keys
            // them by bit number.
            Assert.Equal(new[] { true, false, true }, _acr.GetBits(70, 71, 70));
            var byIndex = _acr.GetBitsByIndex(70, 5000);
            Assert.True(byIndex[70]);
            Assert.False(byIndex[5000]);
            _acr.SetBit(70, false);
            // No Sync is needed here, because GetBit is itself a read and is answered after the
            // write.
            Assert.False(_acr.GetBit(70));
        }

        [Fact]
        public void MotionAndDriveCommandsReachTheController()
        {
            // The negative velocity is stored as its magnitude 5, with the reverse bit set and the
            // forward bit clear; the fourth argument, 20, becomes the deceleration.
            _acr.Jog(1, -5, 10, 20, 100);
            Sync();
            Assert.Equal(5.0, _server[AcrParameter.JogVelocitySetting(1)]);
            Assert.Equal(20.0, _server[AcrParameter.JogDecelerationSetting(1)]);
            Assert.True(_server.GetBit(AcrBit.JogReverse(1)));
            Assert.False(_server.GetBit(AcrBit.JogForward(1)));
            // JogOff sets its own deceleration, 30, and clears the reverse bit.
            _acr.JogOff(1, 30, 300);
            Sync();
            Assert.Equal(30.0, _server[AcrParameter.JogDecelerationSetting(1)]);
            Assert.False(_server.GetBit(AcrBit.JogReverse(1)));

            _acr.SetDriveEnabled(0, true);
            Sync();
            Assert.True(_server.GetBit(AcrBit.DriveEnableOutput(0)));
            _acr.ResetDrive(0);
            Sync();
            Assert.True(_server.GetBit(AcrBit.DriveReset(0)));
            Assert.False(_acr.IsResetComplete(0));
            // Running program 2 and halting program 3 are expected on bits 1096 and 1129.
            _acr.RunProgram(2);
            _acr.HaltProgram(3);
            Sync();
            Assert.True(_server.GetBit(1096));
            Assert.True(_server.GetBit(1129));
            // Stopping the EPL network sets the reset bit without clearing the start bit, so both
            // read true.
            _acr.StartEplNetwork();
            _acr.StopEplNetwork();
            Sync();
            Assert.True(_server.GetBit(AcrBit.StartEplNetwork) && _server.GetBit(AcrBit.ResetEplNetwork));
            // Passing true also sets RemapDigitalIoBits to 1.
            _acr.StartCanNetwork(true);
            Sync();
            Assert.Equal(1.0, _server[AcrParameter.RemapDigitalIoBits]);
            Assert.True(_server.GetBit(AcrBit.StartCanNetwork));
            _acr.StopCanNetwork();
            Sync();
            Assert.True(_server.GetBit(AcrBit.ResetCanNetwork));

            // These commands go out as text lines with no reply, so Sync does not cover them;
            // WaitFor polls ReceivedLines for the last one instead.
            _acr.KillAllMotion();
            _acr.ClearAllKills();
            _acr.JogAbs(1, 1.5);
            var culture = Thread.CurrentThread.CurrentCulture;
            // Under de-DE the number must still be sent as -0.25 with a dot, so command text is
            // formatted without the current culture.
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            _acr.JogAbs(2, -0.25);
            Thread.CurrentThread.CurrentCulture = culture;
            _acr.SyncJogCoordinates(0);
            WaitFor(() => _server.ReceivedLines.Contains("JOG RES AXIS0 (P12290/P12375)"));
            var lines = _server.ReceivedLines;
            Assert.Contains("JOG ABS AXIS1 (1.5)", lines);
            Assert.Contains("JOG ABS AXIS2 (-0.25)", lines);
            // Kill-all is sent as the control character 0x18 and clear-kills as 0x19; the check
            // requires the clear to follow the last kill.
            int kill = lines.LastIndexOf("\x18");
            Assert.True(kill >= 0 && lines.LastIndexOf("\x19") > kill);
        }

        [Fact]
        public void ReadsTelemetry()
        {
            _server[AcrParameter.ActualPosition(1)] = 123456;
            _server[AcrParameter.PositionScaleFactor(1)] = 4096.5;
            _server[AcrParameter.FollowingError(1)] = -12;
            _server[AcrParameter.FinalOutputSignal(1)] = 1.5;
            // Values placed straight into the server are read back through the typed getters.
            _server[AcrParameter.Compax3ErrorCode(1)] = Compax3ErrorCodes.FbiTimeout;
            _server[AcrParameter.BoardFirmwareVersion] = 20304;
            Assert.Equal(123456, _acr.GetActualPositionTicks(1));
            Assert.Equal(4096.5f, _acr.GetEncoderScalingFactor(1));
            Assert.Equal(-12, _acr.GetFollowingError(1));
            Assert.Equal(1.5f, _acr.GetFinalOutputLevel(1));
            // The expected RMS current repeats the conversion: output level 1.5 divided by
            // 0.30517, then by 100, times the second argument 8, giving about 0.393.
            Assert.Equal(1.5 / 0.30517 / 100.0 * 8, _acr.GetRmsCurrentAmps(1, 8), 6);
            Assert.Equal("FBI Timeout", Compax3ErrorCodes.GetDescription(_acr.GetCompax3ErrorCode(1)));
            int major, minor, rev;
            _acr.GetFirmware(out major, out minor, out rev);
            // The firmware value 20304 must split into major 2, minor 3 and revision 4.
            Assert.Equal(new[] { 2, 3, 4 }, new[] { major, minor, rev });
        }

        [Fact]
        public void SdoTransfersAndTheirErrors()
        {
            // Status word 1 of axis 1 is a value preset in the server.
            Assert.Equal(0x0237, _acr.GetStatusWord1(1));
            // The trailing values 15, 7 and 8 are all stored on node 2, and a read returns the
            // first of them.
            _acr.SetSdoValue(2, 0x6040, 0, SdoDataType.U16, 1.0, 15, 7, 8);
            Assert.Equal(15.0, _acr.GetSdoValue(2, 0x6040, 0, SdoDataType.U16, 1.0));
            int[] stored;
            _server.Nodes[2].Read(0x6040, 0, out stored);
            Assert.Equal(new[] { 15, 7, 8 }, stored.Take(3).ToArray());

            // An unknown object gives SeldelioEplException carrying the EPL error code, with its
            // description in the message.
            var read = Assert.Throws<SeldelioEplException>(() => _acr.GetSdoValue(1, 0x1234, 0, SdoDataType.U16, 1.0));
            Assert.Equal(AcrServer.ObjectDoesNotExist, read.EplErrorCode);
            Assert.StartsWith("Error retrieving SDO value  (Description: The object does not exist", read.Message);
            var write = Assert.Throws<SeldelioEplException>(() => _acr.SetSdoValue(1, 0x2200, 0, SdoDataType.String, 1.0, 0x04000000 | 9999));
            Assert.StartsWith("Error setting SDO value", write.Message);
            // Node 9 is expected to give no answer, so the read ends in TimeoutException rather
            // than an EPL error.
            Assert.Throws<TimeoutException>(() => _acr.GetSdoValue(9, 0x6041, 0, SdoDataType.U16, 0.2));
        }

        [Fact]
        public void Compax3ObjectsThroughTheTunnel()
        {
            // DataTypeFromGetCompax3Value holds the type of the most recent GetCompax3Value, so it
            // is checked straight after each read.
            Assert.Equal(1500, _acr.GetCompax3Value(1, 690, 4));
            Assert.Equal(C3DataType.I24, _acr.DataTypeFromGetCompax3Value);
            Assert.Equal(12.25, _acr.GetCommutationOffset(1), 6);
            Assert.Equal(-3.5, _acr.GetCommutationMovement(1), 6);
            Assert.Equal(0.75, _acr.GetCommutationMaxSpeed(1), 6);
            Assert.Equal(0.75, _acr.GetCommutationElapsedTimeSeconds(1), 6);
            Assert.Equal(3, _acr.GetCommutationIterations(1));
            Assert.Equal(0.25, (double)_acr.GetCompax3Value(1, 688, 19), 6);
            Assert.Equal(C3DataType.F24, _acr.DataTypeFromGetCompax3Value);
            // The single-argument packed form returns a value beyond int range.
            Assert.Equal(123456789012L, _acr.GetCompax3Value(1, Compax3Parameter.Pack(683, 3)));

            // F24 writes round-trip for -0.5 and 0.5, while 1.0 is refused further down.
            _acr.SetCompax3Value(1, 688, 19, -0.5, C3DataType.F24);
            Assert.Equal(-0.5, (double)_acr.GetCompax3Value(1, 688, 19), 6);
            _acr.SetCompax3Value(1, 688, 19, 0.5, C3DataType.F24);
            Assert.Equal(0.5, (double)_acr.GetCompax3Value(1, 688, 19), 6);
            _acr.SetCompax3Value(1, 690, 1, 7, C3DataType.REAL);
            Assert.Equal(7.0, _acr.GetCommutationOffset(1), 6);
            _acr.SetCompax3Value(1, 690, 1, -0.5, C3DataType.REAL);
            Assert.Equal(-0.5, _acr.GetCommutationOffset(1), 6);
            _acr.ResetCommutation(1);
            // ResetCommutation for axis 1 writes 1.0 to object 2190.10 on server node 2, so
            // Compax3 calls for axis 1 land on node 2.
            Assert.Equal(1.0, _server.Nodes[2].Compax3[Tuple.Create(2190, 10)].Item2);

            // Out-of-range values for F24 and REAL throw ArgumentOutOfRangeException, and writing
            // I48 is not implemented.
            Assert.Throws<ArgumentOutOfRangeException>(() => _acr.SetCompax3Value(1, 688, 19, 1.0, C3DataType.F24));
            Assert.Throws<ArgumentOutOfRangeException>(() => _acr.SetCompax3Value(1, 690, 1, 9000000.0, C3DataType.REAL));
            Assert.Throws<NotImplementedException>(() => _acr.SetCompax3Value(1, 683, 3, 1, C3DataType.I48));
        }

        [Fact]
        public void TextRepliesArriveThroughDataWaiting()
        {
            var replies = new StringBuilder();
            // The builder is locked in both the handler and the polling check because the handler
            // and the test thread may touch it at the same time.
            DataWaitingEventHandler handler = () => { lock (replies) { replies.Append(_acr.Read()); } };
            _acr.DataWaiting += handler;
            try
            {
                _acr.WriteLine("PROG0");
                WaitFor(() => { lock (replies) { return replies.ToString().Contains(AcrServer.Prompt); } });
            }
            finally
            {
                _acr.DataWaiting -= handler;
            }
            // The whole reply to PROG0 is a line break followed by the prompt.
            Assert.Equal("\r\n" + AcrServer.Prompt, replies.ToString());
            Assert.Contains("PROG0", _server.ReceivedLines);
        }

        [Fact]
        public void MemoryReadsKeepTheirRepliesFromADataWaitingReader()
        {
            var received = new StringBuilder();
            DataWaitingEventHandler handler = () => { lock (received) { received.Append(_acr.Read()); } };
            _acr.DataWaiting += handler;
            try
            {
                // Only the second SDO response word is preset, and each GetSdoResponseValues call
                // must return it at index 1.
                _server[AcrParameter.SdoTransferData + 1] = 0x6040;
                // Three thousand reads give many chances for a memory-read reply to reach the
                // DataWaiting handler; the empty result at the end shows those replies stay with
                // the caller.
                for (int i = 0; i < 3000; ++i)
                {
                    Assert.Equal(0x6040, _acr.GetSdoResponseValues()[1]);
                }
            }
            finally
            {
                _acr.DataWaiting -= handler;
            }
            Assert.Equal("", received.ToString());
        }

        /// <summary>
        /// Writes get no reply; a read after them returns once the controller has handled them.
        /// </summary>
        private void Sync()
        {
            _acr.GetParamInt(AcrParameter.EplOperationErrorCode);
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Polls every 10 ms and fails the test with "timed out" once five seconds have passed.
            var deadline = DateTime.UtcNow.AddSeconds(5);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < deadline, "timed out");
                Thread.Sleep(10);
            }
        }
    }

    public class AcrWithoutControllerTests
    {
        [Fact]
        public void ConnectingWhereNothingListensTimesOut()
        {
            var acr = new AcrController();
            // With nothing listening on loopback, Connect times out and leaves the controller
            // offline.
            Assert.Throws<TimeoutException>(() => acr.Connect("127.0.0.1"));
            Assert.True(acr.IsOffline);
        }

        [Fact]
        public void AReadFailsWhenTheControllerClosesTheConnection()
        {
            // A bare listener on the controller port accepts the connection, swallows one request
            // and closes, so a pending read sees the socket closed.
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, AcrServer.Port);
            listener.Start();
            var closer = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        // Takes the request, then closes without a reply.
                        var socket = listener.AcceptSocket();
                        socket.Receive(new byte[256]);
                        socket.Close();
                    }
                }
                catch (Exception)
                {
                    // The listener was stopped.
                }
            }) { IsBackground = true };
            closer.Start();
            try
            {
                var acr = new AcrController();
                acr.Connect("127.0.0.1");
                // The read runs on a task so that a hang fails after five seconds instead of
                // blocking the test; the failure reaches the task as a SocketException inside its
                // AggregateException.
                var read = System.Threading.Tasks.Task.Run(() => acr.GetParamInt(24600));
                Assert.True(((IAsyncResult)read).AsyncWaitHandle.WaitOne(5000), "the read hangs");
                Assert.IsType<System.Net.Sockets.SocketException>(read.Exception.InnerException);
            }
            finally
            {
                // Stopping the listener makes AcceptSocket throw, which ends the loop in the
                // closer thread.
                listener.Stop();
            }
        }
    }

    public class Compax3TelegramTests
    {
        /// <summary>
        /// Feeds the bytes one at a time through AddByte and returns the packet in whatever state
        /// they leave it.
        /// </summary>
        private static C3Packet Parse(params byte[] bytes)
        {
            var packet = new C3Packet();
            foreach (var b in bytes)
            {
                packet.AddByte(b);
            }
            return packet;
        }

        [Fact]
        public void BuildsAndParsesTelegrams()
        {
            // The positive acknowledgement has a fixed six-byte form.
            Assert.Equal(new byte[] { 0x06, 0x01, 0x00, 0x00, 0xBA, 0x87 }, C3Packet.CreatePosAckPacket().ToBytes());
            var response = C3Packet.CreateReadResponsePacket(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFE, 0x2D }).ToBytes();
            Assert.Equal(new byte[] { 0x07, 0xB4 }, response.Skip(8).ToArray());

            // A read request for two objects parses back into the same packet type and object
            // list, with a valid CRC.
            var read = C3Packet.CreateReadObjectPacket(new C3ObjectId(688, 19), new C3ObjectId(690, 4)).ToBytes();
            var parsed = Parse(read.ToArray());
            Assert.True(parsed.IsPacketFinished);
            Assert.True(parsed.HasGoodCrc);
            Assert.Equal(C3PacketType.ReadObject, parsed.PacketType);
            Assert.Equal(new[] { "688.19", "690.4" }, parsed.ReadObjects.Select(o => o.Index + "." + o.Subindex).ToArray());

            var write = Parse(C3Packet.CreateWriteObjectPacket(new C3ObjectId(2190, 10), new byte[] { 0, 0, 1 }).ToBytes().ToArray());
            Assert.Equal(2190, write.WriteObjectId.Index);
            Assert.Equal(new byte[] { 0, 0, 1 }, write.WriteObjectValue.ToArray());
            Assert.Contains("Automatic commutation.Reset commutation", write.ToString());

            var corrupted = read.ToArray();
            // Flipping one bit in byte 3 still gives a finished packet, but the CRC check fails.
            corrupted[3] ^= 1;
            var bad = Parse(corrupted);
            Assert.True(bad.IsPacketFinished);
            Assert.False(bad.HasGoodCrc);

            // Four bytes are not a whole telegram, so ReceivedCrc is not available yet; a lone
            // 0x90 is refused as the first byte.
            var partial = Parse(read.Take(4).ToArray());
            Assert.False(partial.IsPacketFinished);
            Assert.ThrowsAny<Exception>(() => partial.ReceivedCrc);
            Assert.ThrowsAny<Exception>(() => Parse(0x90));
        }

        [Fact]
        public void AsciiLinesAndCrc()
        {
            // An ASCII command ends at the carriage return: the command text leaves it out,
            // ToBytes puts it back, and any byte after the end is refused.
            var ascii = Parse(Encoding.ASCII.GetBytes("o1234.5\r"));
            Assert.True(ascii.IsPacketFinished);
            Assert.Equal(C3PacketType.Ascii, ascii.PacketType);
            Assert.Equal("o1234.5", ascii.AsciiCommand);
            Assert.Equal(Encoding.ASCII.GetBytes("o1234.5\r"), ascii.ToBytes().ToArray());
            Assert.ThrowsAny<Exception>(() => ascii.AddByte(0x41));

            var crc = new Crc16();
            // A fixed twelve-byte input must give CRC 0x95D5.
            crc.AddBytes(new byte[] { 0xC5, 0x02, 0x08, 0x07, 0x6D, 0x01, 0x00, 0x09, 0x2E, 0x00, 0x00, 0x00 });
            Assert.Equal(0x95D5, crc.Crc);
        }

        [Fact]
        public void NamesCompax3Objects()
        {
            // The object index is taken as ReferenceCurrent shifted right by 8, and an index
            // without a description gives the "Index i.s not found" text.
            Assert.Equal("Motor.Reference current (A)", C3ObjectDescriptions.Get(Compax3Parameter.ReferenceCurrent >> 8, 2));
            Assert.Equal("Commutation result.Elapsed time (ms)", C3ObjectDescriptions.Get(690, 4));
            Assert.Equal("Index 1.2 not found", C3ObjectDescriptions.Get(1, 2));
        }
    }
}
