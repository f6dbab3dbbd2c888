/*
 * Defines masks for a 16-bit status word, bit numbers for ACR controller flags, and a COM-visible
 * channel that passes requests to an AcrTcpConnection. AcrBit's per-axis, per-program and
 * per-stream functions compute a bit number as a base plus a fixed stride. Its three nested
 * classes list fixed input and output bit numbers for separate configurations. ComAcrServerAdapter
 * owns one AcrTcpConnection and runs a background thread that polls it for unread bytes and raises
 * DataWaiting. That thread and every caller's use of the connection share a single lock, so
 * requests and their binary replies cannot interleave.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Net.Sockets;
using TalviRen.ComWrappers;
using TalviRen.Datastruct;

namespace TalviRen.Hardware.Seldelio
{
    /// <summary>
    /// Each mask is a distinct power of two from 0x1 to 0x8000, one per bit of a 16-bit word, so a
    /// bit is tested with (word &amp; mask) != 0 and masks can be ORed together.
    /// </summary>
    public class StatusWord1Bit
    {
        public static readonly int ReadyToSwitchOn = 0x1;
        public static readonly int SwitchedOn = 0x2;
        public static readonly int OperationEnable = 0x4;
        public static readonly int Fault = 0x8;
        public static readonly int VoltageEnable = 0x10;
        public static readonly int QuickStop = 0x20;
        public static readonly int SwitchOnDisable = 0x40;
        public static readonly int Reserved1 = 0x80;
        public static readonly int DriveIsMotionless = 0x100;
        public static readonly int RemoteMode = 0x200;
        public static readonly int TargetReached = 0x400;
        public static readonly int InternalLimitActive = 0x800;
        public static readonly int SetpointAcknowledged = 0x1000;
        public static readonly int FollowingError = 0x2000;
        public static readonly int Reserved2 = 0x4000;
        public static readonly int RegistrationMarkDetected = 0x8000;
    }

    /// <summary>
    /// Per-axis and per-program bit numbers step by 32, so each axis or program owns its own 32-bit
    /// block and the base picks the bit inside it.
    /// </summary>
    public class AcrBit
    {
        // Return the bit which represents the specified axis when jogging
        public static int JogActive( int axis )
        {
            // Axis 0 gives 792 and axis 1 gives 824, so the axis number must be zero-based.
            return 792 + 32 * axis;
        }
        public static int JogForward( int axis )
        {
            // JogForward(0) is 796 and JogForward(1) is 828, which match the fixed JogForwardAzm
            // and JogForwardAlt values below.
            return 796 + 32 * axis;
        }
        public static int JogReverse( int axis )
        {
            return 797 + 32 * axis;
        }

        // Return the bit which represents the specified program in the combuffer
        public static int IsProgramRunning( int programNumber )
        {
            // Program 2 gives 1088. RunProgram and HaltProgram sit 8 and 9 bits above this base in
            // the same program block, so program 2 is run with 1096 and halted with 1097.
            return 1024 + 32 * programNumber;
        }
        public static int RunProgram( int programNumber )
        {
            return 1032 + 32 * programNumber;
        }
        public static int HaltProgram( int programNumber )
        {
            return 1033 + 32 * programNumber;
        }

        // Return the bit which represents the specified serial command stream
        public static int StreamBase( int stream )
        {
            // The bases are not in stream order; stream 1 lies far below the others. Any stream
            // outside 1 to 5 throws before a bit number is produced.
            switch ( stream )
            {
                case 1:
                    return 4152;
                case 2:
                    return 5760;
                case 3:
                    return 5792;
                case 4:
                    return 5696;
                case 5:
                    return 5728;
                default:
                    throw new ArgumentOutOfRangeException( "Stream ID must be between 1 and 5" );
            }
        }
        /// <summary>
        /// The three stream bits are consecutive from the stream's base. For stream 2 they are
        /// 5760, 5761 and 5762.
        /// </summary>
        public static int StreamEnableCharacterEcho( int stream )
        {
            return StreamBase( stream );
        }
        public static int StreamDisableErrorReporting( int stream )
        {
            return StreamBase( stream ) + 1;
        }
        public static int StreamDisableCommandPrompt( int stream )
        {
            return StreamBase( stream ) + 2;
        }

        // Return the bit which enables the drive for the specified axis
        public static int DriveEnableOutput( int axis )
        {
            // Axis 0 gives 8465 and axis 1 gives 8497, which are the same values as
            // DriveEnableOutputAzm and DriveEnableOutputAlt.
            return 8465 + 32 * axis;
        }

        /// <summary>
        /// This bit is one above the drive enable bit in the same 32-bit axis block.
        /// </summary>
        public static int DriveReset( int axis )
        {
            return 8466 + 32 * axis;
        }

        /// <summary>
        /// This bit is in the same axis block as DriveEnableOutput, 11 bits above it. For axis 1 it
        /// is 8508.
        /// </summary>
        public static int PhysicalDriveEnableState( int axis )
        {
            return 8476 + 32 * axis;
        }

        // Return the bit which kills all motion for the specified axis
        public static int KillAllMotionRequest( int axis )
        {
            // Axis 0 gives 8467 and axis 1 gives 8499, which match KillAllMotionRequestAzm and
            // KillAllMotionRequestAlt.
            return 8467 + 32 * axis;
        }

        // Return the bit which signals interrupt for a Jog Move command
        public static int JogMoveInterrupt( int axis )
        {
            // This uses the same stride of 32 from a separate base, so axis 1 gives 16179.
            return 16147 + 32 * axis;
        }

        /// <summary>
        /// A single master bit with no axis argument, unlike the per-axis kill request above.
        /// </summary>
        public static readonly int KillAllMovesRequestMaster = 522;

        /// <summary>
        /// These are the per-axis jog results for axis 0, fixed as constants; changing the jog
        /// formulas does not update them.
        /// </summary>
        public static readonly int JogForwardAzm = 796;
        public static readonly int JogReverseAzm = 797;

        public static readonly int JogForwardAlt = 828;
        public static readonly int JogReverseAlt = 829;

        public static readonly int UnlatchedMotionEnableInput = 5646;
        public static readonly int ShowProgramLineNumbers = 5651;
        /// <summary>
        /// These are the drive-enable and kill-request results for axes 0 and 1, kept as constants
        /// alongside the formulas.
        /// </summary>
        public static readonly int DriveEnableOutputAzm = 8465;
        public static readonly int DriveEnableOutputAlt = 8497;
        public static readonly int KillAllMotionRequestAzm = 8467;
        public static readonly int KillAllMotionRequestAlt = 8499;

        /// <summary>
        /// Start and reset are command bits; the operational, failed and node-failure bits a few
        /// places above them report the outcome.
        /// </summary>
        public static readonly int StartCanNetwork = 11265;
        public static readonly int ResetCanNetwork = 11266;
        public static readonly int CanNetworkOperational = 11269;
        public static readonly int CanNetworkStartFailed = 11270;
        public static readonly int CanNetworkNodeFailure = 11271;

        /// <summary>
        /// The starting and resetting bits sit 16 above StartCanNetwork and ResetCanNetwork.
        /// </summary>
        public static readonly int CanNetworkStarting = 11281;
        public static readonly int CanNetworkResetting = 11282;

        /// <summary>
        /// These are four consecutive bits from 16640, laid out like the CAN group but in a
        /// separate range.
        /// </summary>
        public static readonly int StartEplNetwork = 16640;
        public static readonly int ResetEplNetwork = 16641;
        public static readonly int SendViaSdoTransfer = 16642;
        public static readonly int GetViaSdoTransfer = 16643;

        public static readonly int EplNetworkOperational = 16649;
        public static readonly int EplNetworkStartFailed = 16650;
        public static readonly int EplNetworkNodeFailure = 16651;

        /// <summary>
        /// The starting and resetting bits again sit 16 above their start and reset command bits.
        /// </summary>
        public static readonly int EplNetworkStarting = 16656;
        public static readonly int EplNetworkResetting = 16657;


        /// <summary>
        /// The M3 monitor bits are consecutive from 128. The inputs are in the 256 to 268 range and
        /// the outputs in the 288 to 302 range, and these are fixed numbers with no axis
        /// arithmetic.
        /// </summary>
        public static class CDK700WF
        {
            // M3 emulation
            public static readonly int M3MonitorPing = 128;
            public static readonly int M3MonitorRequestCw = 129;
            public static readonly int M3MonitorRequestCcw = 130;
            public static readonly int M3MonitorRequestStop = 131;
            public static readonly int M3MonitorMotionComplete = 132;
            public static readonly int M3MonitorMotionAborted = 133;
            public static readonly int M3MonitorMotionTimedOut = 134;

            // Digital Inputs
            public static readonly int AzmCwRegion = 256;
            /// <summary>
            /// Input numbers do not follow declaration order. For example, AltUpperLimit at 261
            /// falls between the two azimuth limits, so look up each name's own value.
            /// </summary>
            public static readonly int AzmCcwRegion = 258;
            public static readonly int AzmCwLimit = 260;
            public static readonly int AzmCcwLimit = 262;
            public static readonly int AltUpperLimit = 261;
            public static readonly int AltLowerLimit = 263;

            /// <summary>
            /// These two M3 limits interleave with the azimuth region inputs: 257 and 259 sit
            /// between 256 and 258.
            /// </summary>
            public static readonly int M3CwLimitPort1 = 259;
            public static readonly int M3CcwLimitPort2 = 257;

            public static readonly int AzmHomeMask = 264;
            public static readonly int AltHomeMask = 266;

            public static readonly int M3MotorAlarm = 268;

            // Digital Outputs
            public static readonly int FanZone1Rear = 288;
            public static readonly int FanZone2Side = 290;
            public static readonly int PrimaryHeater = 292;
            public static readonly int SecondaryHeater = 294;
            /// <summary>
            /// The M3 heater is 289, an odd number among otherwise even output bits.
            /// </summary>
            public static readonly int M3Heater = 289;

            /// <summary>
            /// M3MotorReleaseBrake is 297, which sits between the start and direction outputs at
            /// 296 and 298.
            /// </summary>
            public static readonly int M3MotorStart = 296;
            public static readonly int M3MotorDirectionCcw = 298;
            public static readonly int M3MotorResetAlarm = 300;
            public static readonly int M3MotorUsePot = 302;
            public static readonly int M3MotorReleaseBrake = 297;
        }

        // Bits for the CDK700
        public static class CDK700
        {
            // Digital Inputs
            public static readonly int AzmCwRegion = 3329;
            /// <summary>
            /// This class holds only inputs, at consecutive numbers from 3329; the altitude inputs
            /// resume at 3337 after a gap.
            /// </summary>
            public static readonly int AzmCcwRegion = 3330;
            public static readonly int AzmCwLimit = 3331;
            public static readonly int AzmCcwLimit = 3332;
            public static readonly int AzmHomeMask = 3333;

            public static readonly int AltUpperLimit = 3337;
            public static readonly int AltLowerLimit = 3338;
            public static readonly int AltHomeMask = 3339;

        }

        // Bits for the PW1000
        public static class PW1000
        {
            // M3 emulation
            public static readonly int M3MonitorPing = 128;
            /// <summary>
            /// These M3 monitor and M3 input bits repeat the CDK700WF values number for number.
            /// </summary>
            public static readonly int M3MonitorRequestCw = 129;
            public static readonly int M3MonitorRequestCcw = 130;
            public static readonly int M3MonitorRequestStop = 131;
            public static readonly int M3MonitorMotionComplete = 132;
            public static readonly int M3MonitorMotionAborted = 133;
            public static readonly int M3MonitorMotionTimedOut = 134;

            // Digital Inputs
            public static readonly int M3CwLimitPort1 = 259;
            public static readonly int M3CcwLimitPort2 = 257;

            public static readonly int M3MotorAlarm = 268;

            /// <summary>
            /// Each rotator or axis pair sits in its own block of 8 bits: 3328, 3336, 3344 and
            /// 3352.
            /// </summary>
            public static readonly int Axis0CwRegion = 3328;
            public static readonly int Axis0CcwRegion = 3329;

            public static readonly int Axis1LowerLimit = 3336;
            public static readonly int Axis1UpperLimit = 3337;

            public static readonly int Rot1CwRegion = 3344;
            public static readonly int Rot1CcwRegion = 3345;

            public static readonly int Rot2CwRegion = 3352;
            public static readonly int Rot2CcwRegion = 3353;

            // Digital Outputs
            public static readonly int FanZone1Rear = 288;
            /// <summary>
            /// Fan zones use the same four output bits as CDK700WF's fans and heaters, but mapped
            /// differently. Zone 2 is 294 here and 290 there.
            /// </summary>
            public static readonly int FanZone2Side = 294;
            public static readonly int FanZone3M3 = 292;
            public static readonly int FanZone4Secondary = 290;
            /// <summary>
            /// PrimaryHeater, SecondaryHeater and M3Heater all hold 999, so passing any of them to
            /// SetFlag drives the same bit.
            /// </summary>
            public static readonly int PrimaryHeater = 999;
            public static readonly int SecondaryHeater = 999;
            public static readonly int M3Heater = 999;

            public static readonly int M3MotorStart = 296;
            public static readonly int M3MotorDirectionCcw = 298;
            public static readonly int M3MotorResetAlarm = 300;
            public static readonly int M3MotorUsePot = 302;
            public static readonly int M3MotorReleaseBrake = 297;
        }
    }

    /// <summary>
    /// The ProgId is the name COM clients use to create this class. Methods run each request
    /// through the single AcrTcpConnection, always inside lock(_locker) whenever _acr is touched
    /// after construction.
    /// </summary>
    [System.Runtime.InteropServices.ProgId("ComACRServer.Channel")]
    public class ComAcrServerAdapter : IComAcrServer_Channel, IComAcrServerChannelEvents
    {
        /// <summary>
        /// This is created once in the constructor and never replaced. Connect and Disconnect open
        /// and close its socket in place.
        /// </summary>
        private AcrTcpConnection _acr;

        public ComAcrServerAdapter()
        {
            _acr = new AcrTcpConnection();
            // The thread is started before any connection exists and polls for the life of the
            // process. Because it is a background thread, it does not keep the process alive.
            new System.Threading.Thread(DataWaitingMonitorThread) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Field initializers run before the constructor body, so _locker is already set when the
        /// monitor thread first locks it.
        /// </summary>
        private object _locker = new object();

        /// <summary>
        /// Polls every 10 ms. DataWaiting fires again on each pass while unread bytes remain on the
        /// socket, so a handler that does not drain them with Read is called repeatedly.
        /// </summary>
        private void DataWaitingMonitorThread()
        {
            while (true)
            {
                lock (_locker)
                {
                    if (_acr.IsConnected)
                    {
                        if (_acr.NumAvailableBytes > 0)
                        {
                            // Copying the delegate to a local keeps the null check and the call on
                            // the same value if a subscriber detaches in between.
                            var handler = DataWaiting;
                            if (handler != null)
                            {
                                // The handler runs on this thread while the lock is held. A
                                // handler calling Read on the same thread re-enters the lock, but
                                // a call from another thread waits until the handler returns.
                                handler();
                            }
                        }
                    }
                }
                // The sleep happens outside the lock, so callers can take it between polls.
                System.Threading.Thread.Sleep(10);
            }
        }
        // IComAcrServer_Channel members
        public string bstrVersion
        {
            get { return "AcrTcp 1.0"; }
        }

        /// <summary>
        /// This must be set before Connect, which passes it unchanged as the host to
        /// AcrTcpConnection.Connect.
        /// </summary>
        public string bstrIP
        {
            get;
            set;
        }

        /// <summary>
        /// The port is fixed at AcrTcpConnection.DEFAULT_ACR_PORT (5006), so both reading and
        /// writing it throw.
        /// </summary>
        public int nPort
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public bool isOffline
        {
            get
            {
                lock (_locker)
                {
                    // True both before the first Connect and after Disconnect, since IsConnected
                    // checks for a null socket as well as its Connected state.
                    return !_acr.IsConnected;
                }
            }
        }

        public void Connect(int nTransport, int nIndex)
        {
            lock (_locker)
            {
                // nTransport and nIndex are not used. This throws TimeoutException if the socket
                // is not connected within ConnectTimeoutMsec, which is 1000 ms by default.
                _acr.Connect(bstrIP);
            }
        }

        public void Disconnect()
        {
            lock (_locker)
            {
                _acr.Disconnect();
            }
        }

        public bool TestConnect()
        {
            throw new NotSupportedException();
        }

        public object GetACRCustom(string bstrRequest)
        {
            // Entries are not trimmed, so "P1, P2" fails on " P2" because its first character is a
            // space.
            string[] requestOp = bstrRequest.Split(',');

            List<int> paramList = new List<int>();

            if (requestOp.Length == 0)
            {
                throw new ArgumentException("No parameters specified in request");
            }

            // Every entry is parsed before the lock is taken, so one bad entry throws before any
            // request reaches the controller.
            foreach (var r in requestOp)
            {
                // An empty request splits into one empty entry and is rejected here.
                if (r.Length < 2)
                {
                    throw new ArgumentException("Required parameter of form 'P[number]'");
                }

                if ('p' != r.ToLower()[0])
                {
                    throw new ArgumentException("Parameter ID must begin with a 'P'");
                }

                // Int32.Parse throws FormatException for non-numeric text after the P, such as
                // "PX". The value is later cast to ushort, so numbers above 65535 wrap.
                var p = Int32.Parse(r.Substring(1));

                paramList.Add(p);
            }

            // Each slot receives a boxed float or int, matching the order of the request.
            object[] rt = new object[paramList.Count];

            lock (_locker)
            {
                for (int i = 0; i < paramList.Count; ++i)
                {
                    var p = paramList[i];

                    // For example, P12346 falls in the 12304 to 12391 range and is read with
                    // opcode 138 as a float. P12288 falls in no range and is read with opcode 136
                    // as a long.
                    if (IsFloatParam(p))
                    {
                        var f = _acr.GetFloat(p);
                        rt[i] = f;
                    }
                    else
                    {
                        var l = _acr.GetLong(p);
                        rt[i] = l;
                    }
                }
            }
            return rt;
        }

        public int GetParmAddr(int nParameter)
        {
            lock (_locker)
            {
                // Sends opcode 147 and returns the Int32 held in bytes 4 to 7 of the 8-byte reply.
                return _acr.GetParamAddress(nParameter);
            }
        }

        /// <summary>
        /// The type and count are cast to a byte, so a count above 255 wraps, for example 256
        /// becomes 0.
        /// </summary>
        public object[] GetACRMemory(int nType, int nAddress, int nCount)
        {
            lock (_locker)
            {
                // A type other than 0, 1 or 2 still casts, and PeekMemory then leaves every result
                // entry null. After its 8-byte header, PeekMemory reads 4 bytes per item.
                return _acr.PeekMemory((AcrTcpConnection.AcrType)(byte)nType,
                                                (byte)nCount,
                                                nAddress);
            }
        }

        public void SetACRMemory(int nType, int nAddress, Object[] values)
        {
            throw new NotSupportedException();
        }

        public bool IsFlagSet(int group, int index)
        {
            // This is a pure bit test that never reaches the controller. For group 10 (binary
            // 1010), index 1 gives true and index 2 gives false. C# uses only the low 5 bits of
            // the shift count, so index 32 acts like index 0.
            return (((group >> index) & 1) == 1);
        }

        public string Read()
        {
            lock (_locker)
            {
                // Returns the text set aside during earlier binary replies, followed by the bytes
                // now waiting, and clears the saved text.
                return _acr.ReadAvailableAscii();
            }
        }

        public void Write(string send)
        {
            lock (_locker)
            {
                // The text is sent as ASCII and NUL-padded to a multiple of 4 bytes, so 6
                // characters go out as 8 bytes. No reply is read here.
                _acr.Write(send);
            }
        }

        public void SetFlag(int nBit, bool bValue, bool bFast)
        {
            lock (_locker)
            {
                // bFast is not used. True sends the 28 "Set Bit" packet and false sends 29 "Clear
                // Bit". Each packet carries the bit number as a ushort, so values above 65535
                // wrap.
                if (bValue)
                {
                    _acr.SetBit(nBit);
                }
                else
                {
                    _acr.ClearBit(nBit);
                }
            }
        }

        public void SetParmFloat(int nParam, float fValue, bool bFast)
        {
            lock (_locker)
            {
                // bFast is not used. This sends opcode 139 with the value and reads no reply.
                _acr.SetFloat(nParam, fValue);
            }
        }

        public void SetParmLong(int nParam, int nValue, bool bFast)
        {
            lock (_locker)
            {
                // bFast is not used. This sends opcode 137 with the value and reads no reply.
                _acr.SetLong(nParam, nValue);
            }
        }

        /// <summary>
        /// Sends nothing to the controller and returns at once.
        /// </summary>
        public void EthernetPing()
        {
        }

        private bool IsFloatParam(int p)
        {
            // Every range is half-open, so 6152 to 6155 are floats and 6156 is a long. Any number
            // outside all ranges, including a negative one, is read with GetLong.
            return ( ( 0 <= p && p < 4096 ) ||
                     ( 6152 <= p && p < 6156 ) ||
                     ( 6168 <= p && p < 6172 ) ||
                     ( 6184 <= p && p < 6188 ) ||
                     ( 6200 <= p && p < 6204 ) ||
                     ( 6216 <= p && p < 6220 ) ||
                     ( 6232 <= p && p < 6236 ) ||
                     ( 6248 <= p && p < 6252 ) ||
                     ( 6264 <= p && p < 6268 ) ||
                     ( 6280 <= p && p < 6284 ) ||
                     ( 6296 <= p && p < 6300 ) ||
                     ( 6312 <= p && p < 6316 ) ||
                     ( 6328 <= p && p < 6332 ) ||
                     ( 6344 <= p && p < 6348 ) ||
                     ( 6360 <= p && p < 6364 ) ||
                     ( 6376 <= p && p < 6380 ) ||
                     ( 6392 <= p && p < 6396 ) ||
                     ( 6400 <= p && p < 6656 ) ||
                     ( 7680 <= p && p < 8208 ) ||
                     ( 8216 <= p && p < 8248 ) ||
                     ( 8256 <= p && p < 8464 ) ||
                     ( 8472 <= p && p < 8504 ) ||
                     ( 8512 <= p && p < 8720 ) ||
                     ( 8728 <= p && p < 8760 ) ||
                     ( 8768 <= p && p < 8976 ) ||
                     ( 8984 <= p && p < 9016 ) ||
                     ( 9024 <= p && p < 9232 ) ||
                     ( 9240 <= p && p < 9272 ) ||
                     ( 9280 <= p && p < 9488 ) ||
                     ( 9496 <= p && p < 9528 ) ||
                     ( 9536 <= p && p < 9744 ) ||
                     ( 9752 <= p && p < 9784 ) ||
                     ( 9792 <= p && p < 10000 ) ||
                     ( 10008 <= p && p < 10040 ) ||
                     ( 10048 <= p && p < 10256 ) ||
                     ( 10264 <= p && p < 10296 ) ||
                     ( 10304 <= p && p < 10512 ) ||
                     ( 10520 <= p && p < 10552 ) ||
                     ( 10560 <= p && p < 10768 ) ||
                     ( 10776 <= p && p < 10808 ) ||
                     ( 10816 <= p && p < 11024 ) ||
                     ( 11032 <= p && p < 11064 ) ||
                     ( 11072 <= p && p < 11280 ) ||
                     ( 11288 <= p && p < 11320 ) ||
                     ( 11328 <= p && p < 11536 ) ||
                     ( 11544 <= p && p < 11576 ) ||
                     ( 11584 <= p && p < 11792 ) ||
                     ( 11800 <= p && p < 11832 ) ||
                     ( 11840 <= p && p < 12048 ) ||
                     ( 12056 <= p && p < 12088 ) ||
                     ( 12096 <= p && p < 12288 ) ||
                     ( 12304 <= p && p < 12392 ) ||
                     ( 12560 <= p && p < 12648 ) ||
                     ( 12816 <= p && p < 12904 ) ||
                     ( 13072 <= p && p < 13160 ) ||
                     ( 13328 <= p && p < 13416 ) ||
                     ( 13584 <= p && p < 13672 ) ||
                     ( 13840 <= p && p < 13928 ) ||
                     ( 14096 <= p && p < 14184 ) ||
                     ( 14352 <= p && p < 14440 ) ||
                     ( 14608 <= p && p < 14696 ) ||
                     ( 14864 <= p && p < 14952 ) ||
                     ( 15120 <= p && p < 15208 ) ||
                     ( 15376 <= p && p < 15464 ) ||
                     ( 15632 <= p && p < 15720 ) ||
                     ( 15888 <= p && p < 15976 ) ||
                     ( 16144 <= p && p < 16232 ) ||
                     ( 16400 <= p && p < 16640 ) ||
                     ( 16656 <= p && p < 16896 ) ||
                     ( 16912 <= p && p < 17152 ) ||
                     ( 17168 <= p && p < 17408 ) ||
                     ( 17424 <= p && p < 17664 ) ||
                     ( 17680 <= p && p < 17920 ) ||
                     ( 17936 <= p && p < 18176 ) ||
                     ( 18192 <= p && p < 20480 ) ||
                     ( 20488 <= p && p < 24576 ) ||
                     ( 24832 <= p && p < 28672 ) ||
                     ( 28704 <= p && p < 28928 ) ||
                     ( 28960 <= p && p < 29184 ) ||
                     ( 29216 <= p && p < 29440 ) ||
                     ( 29472 <= p && p < 29696 ) ||
                     ( 29728 <= p && p < 29952 ) ||
                     ( 29984 <= p && p < 30208 ) ||
                     ( 30240 <= p && p < 30464 ) ||
                     ( 30496 <= p && p < 32768 ) ||
                     ( 33088 <= p && p < 36864 ) ||
                     ( 37353 <= p && p < 37376 ) ||
                     ( 37400 <= p && p < 37424 ) ||
                     ( 37504 <= p && p < 37632 ) ||
                     ( 37888 <= p && p < 38144 ) ||
                     ( 38264 <= p && p < 38272 ) ||
                     ( 38392 <= p && p < 40000 ));
        }

        /// <summary>
        /// This is raised from the monitor thread while _locker is held, never on the caller's
        /// thread.
        /// </summary>
        public event DataWaitingEventHandler DataWaiting;
    }
}
