using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Net.Sockets;
using TalviRen.ComWrappers;
using TalviRen.Datastruct;

namespace TalviRen.Hardware.Seldelio
{
    /// <summary>
    /// Parameter numbers for the controller; the per-axis position and jog entries repeat every
    /// 256.
    /// </summary>
    public static class AcrParameter
    {
        // Return the ID of the specified command stream
        public static int StreamBase( int stream )
        {
            switch ( stream )
            {
                case 1:
                    return 6976;
                case 2:
                    return 7072;
                case 3:
                    return 7088;
                case 4:
                    return 6944;
                case 5:
                    return 6960;
                default:
                    throw new ArgumentOutOfRangeException( "Stream must be between 1 and 5" );
            }
        }
        public static int StreamCharacterBufferCount( int stream )
        {
            return StreamBase( stream );
        }
        public static int StreamLineBufferCount( int stream )
        {
            return StreamBase( stream ) + 1;
        }
        public static int StreamFreeCharacterSpace( int stream )
        {
            return StreamBase( stream ) + 2;
        }
        public static int StreamCommandCounter( int stream )
        {
            return StreamBase( stream ) + 3;
        }
        public static int StreamCommunicationTimeout( int stream )
        {
            return StreamBase( stream ) + 4;
        }

        // Return the specified VR-ID for the address of the CurrentPosition parameter on the specified axis
        public static int CurrentPosition( int axis )
        {
            // Axis 0 gives 12288 and axis 1 gives 12544.
            return 12288 + 256 * axis;
        }

        // Return the specified VR-ID for the address of the TargetPosition parameter on the specified axis
        public static int TargetPosition( int axis )
        {
            return 12289 + 256 * axis;
        }

        // Return the specified VR-ID for the address of the ActualPosition parameter on the specified axis
        public static int ActualPosition( int axis )
        {
            return 12290 + 256 * axis;
        }

        // Return the specified VR-ID for the address of the FollowingError parameter on the specified axis
        public static int FollowingError( int axis )
        {
            return 12291 + 256 * axis;
        }

        // Return the specified VR-ID for the address of the PrimarySetpoint parameter on the specified axis
        public static int PrimarySetpoint( int axis )
        {
            return 12294 + 256 * axis;
        }

        // Return the specified VR-ID for the address of the SecondarySetpoint parameter on the specified axis
        public static int SecondarySetpoint( int axis )
        {
            return 12295 + 256 * axis;
        }

        // Return the specified VR-ID for the address of the GearOffset register on the specified axis
        public static int GearOffset( int axis )
        {
            return 12296 + 256 * axis;
        }

        // Return the specified VR-ID for the address of the JogOffset register on the specified axis
        public static int JogOffset( int axis )
        {
            return 12297 + 256 * axis;
        }

        // Return the specified VR-ID for the address of the CamOffset register on the specified axis
        public static int CamOffset( int axis )
        {
            return 12298 + 256 * axis;
        }

        // Return the specified VR-ID for the address of the BallscrewOffset register on the specified axis
        public static int BallscrewOffset( int axis )
        {
            return 12299 + 256 * axis;
        }

        // Return the specified VR-ID for the address of the BacklashOffset register on the specified axis
        public static int BacklashOffset( int axis )
        {
            return 12300 + 256 * axis;
        }

        // Return the specified VR-ID for the address of the FinalOutputSignal register on the specified axis
        public static int FinalOutputSignal( int axis )
        {
            return 12319 + 256 * axis;
        }

        // Return the specified VR-ID for the address of the InstantaneousJogVelocity register on the specified axis
        public static int InstantaneousJogVelocity( int axis )
        {
            return 12346 + 256 * axis;
        }

        // Return the specified VR-ID for the address of the InstantaneousJogAcceleration register on the specified axis
        public static int InstantaneousJogAcceleration( int axis )
        {
            return 12347 + 256 * axis;
        }

        // Return the specified VR-ID for the address of the JogVelocitySetting register on the specified axis
        public static int JogVelocitySetting( int axis )
        {
            return 12348 + 256 * axis;
        }

        // Return the specified VR-ID for the address of the JogAccelerationSetting register on the specified axis
        public static int JogAccelerationSetting( int axis )
        {
            return 12349 + 256 * axis;
        }

        // Return the specified VR-ID for the address of the JogDecelerationSetting register on the specified axis
        public static int JogDecelerationSetting( int axis )
        {
            return 12350 + 256 * axis;
        }

        // Return the specified VR-ID for the address of the JogJerkSetting register on the specified axis
        public static int JogJerkSetting( int axis )
        {
            return 12351 + 256 * axis;
        }

        // Return the specified VR-ID for the address of the PositionScaleFactor register on the specified axis
        public static int PositionScaleFactor( int axis )
        {
            return 12375 + 256 * axis;
        }

        // Return the specified VR-ID for the address of the Compax3 error code
        public static int Compax3ErrorCode( int axis )
        {
            // These per-axis registers are spaced 16 apart, not 256; axis 1 gives 37659.
            return 37643 + 16 * axis;
        }

        // Return the specified VR-ID for the EPLD Velocity (feedback)
        public static int EpldVelocity( int axis )
        {
            return 38145 + 16 * axis;
        }

        /// <summary>
        /// These values clash with other numbers, so 0 to 2 name these entries and not any float
        /// parameter with the same number.
        /// </summary>
        public static int Cdk700Revision = 0x0;
        public static int Cdk700M3MoveTimeoutMsec = 0x1;
        public static int Cdk700M3MoveKillTime = 0x2;

        public static int GlobalSystemClock = 0x1B04;
        public static int BoardSerialNumber = 0x1B80;
        public static int BoardFirmwareVersion = 0x1B82;
        public static int BoardUpdateNumber = 0x1b83;
        public static int Stream2FreeCharSpace = 0x1BA2;

        public static int RemapDigitalIoBits = 0x8003;

        public static int SdoTransferNodeId = 0x9202;
        public static int SdoTransferIndexNumber = 0x9203;
        public static int SdoTransferSubIndexNumber = 0x9204;
        public static int SdoTransferDataType = 0x9205;
        public static int SdoTransferExpectedLength = 0x9206;
        public static int SdoTransferActualLength = 0x9207;
        public static int EplOperationErrorCode = 0x920a;
        public static int SdoTransferData = 0x9290;
        public static int SdoTransferData2 = 0x9291;
        public static int SdoTransferData3 = 0x9292;

        public static Dictionary<int, string> _paramName = null;


        /// <summary>
        /// Builds a reverse map from number to field name the first time it is called. When two
        /// fields share a number, the one set last wins. The lazy setup is not locked.
        /// </summary>
        public static string GetName(int paramNumber)
        {
            if ( null == _paramName )
            {
                _paramName = new Dictionary<int, string>();
                var fields = typeof( AcrParameter ).GetFields( System.Reflection.BindingFlags.Public |
                                                               System.Reflection.BindingFlags.Static );
                foreach ( var f in fields )
                {
                    // Only the public static int fields go into the map, so the dictionary field
                    // itself is skipped.
                    if ( f.FieldType == typeof( Int32 ) )
                    {
                        Int32 param = (Int32)f.GetValue( null );
                        _paramName[param] = f.Name;
                    }
                }
            }

            if ( _paramName.ContainsKey( paramNumber ) )
            {
                return _paramName[paramNumber];
            }
            else if ( ( 0x1000 <= paramNumber ) && ( paramNumber < 0x1800 ) )
            {
                // Parameters from 0x1000 up to but not including 0x1800 each hold 32 flag bits;
                // 0x1001 covers "Bits 32 - 63".
                var startBit = ( paramNumber - 0x1000 ) * 32;
                var endBit = startBit + 32 - 1;
                return "Bits {0} - {1}".Fmt( startBit, endBit );
            }
            else
            {
                return "UNKNOWN";
            }
        }
    }
}
