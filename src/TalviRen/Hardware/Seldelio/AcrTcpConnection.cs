using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using TalviRen.Datastruct;

namespace TalviRen.Hardware.Seldelio
{
    /// <summary>
    /// A blocking binary and ASCII client for the controller's TCP port. One instance serves one
    /// socket and is not locked, so callers must serialize access to it.
    /// </summary>
    public class AcrTcpConnection
    {
        private Socket _sock;
        public const int DEFAULT_ACR_PORT = 5006;
        private int _commTimeoutMsec;
        private StringBuilder _asciiBuffer = new StringBuilder();

        public AcrTcpConnection()
        {
            ConnectTimeoutMsec = 1000;
            CommTimeoutMsec = 1000;
        }

        public bool IsConnected
        {
            get
            {
                // Socket.Connected reports the state as of the last operation, so a peer that has
                // dropped may still read as connected until the next send or receive fails.
                return ( _sock != null && _sock.Connected );
            }
        }

        public int ConnectTimeoutMsec
        {
            get;
            set;
        }

        /// <summary>
        /// The setter also updates an open socket at once, while Connect applies the stored value
        /// to each new socket.
        /// </summary>
        public int CommTimeoutMsec
        {
            get
            {
                return _commTimeoutMsec;
            }
            set
            {
                _commTimeoutMsec = value;

                if ( IsConnected )
                {
                    _sock.ReceiveTimeout = value;
                    _sock.SendTimeout = value;
                }
            }
        }

        public int NumAvailableBytes
        {
            get
            {
                // Throws NullReferenceException if called before Connect or after Disconnect,
                // because the socket is null then.
                return _sock.Available;
            }
        }

        // Opens a TCP connection to the ACR controller at the given IP address
        public void Connect( string address )
        {
            // Each call makes a new socket without closing the old one, so call Disconnect first
            // when reconnecting.
            _sock = new Socket( AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp );

            // Begin an asynchronous connect operation without a callback
            var result = _sock.BeginConnect( address, DEFAULT_ACR_PORT, null, null );

            // Wait the specified length of time for the connection to be completed
            result.AsyncWaitHandle.WaitOne( ConnectTimeoutMsec, true );

            // If the connection never completed then throw an exception
            if ( !_sock.Connected )
            {
                _sock.Close();
                throw new System.TimeoutException( "Unable to connect to " + address );
            }

            _sock.ReceiveTimeout = _commTimeoutMsec;
            _sock.SendTimeout = _commTimeoutMsec;
        }

        // Close the TCP connection to the ACR controller
        public void Disconnect()
        {
            if ( _sock != null )
            {
                try
                {
                    _sock.Close();
                }
                finally
                {
                    _sock = null;
                }
            }
        }

        // Read the specified number of bytes from the ACR controller
        public Byte[] Read( Int32 numBytes )
        {
            // Create a buffer for the data we want to read in
            Byte[] packet = new Byte[numBytes];
            Int32 bytesRead = 0;

            // Keep reading until we've got all of the bytes we want
            while ( bytesRead < numBytes )
            {
                // Receive returns 0 when the peer has closed the connection; the rest can then
                // never arrive.
                Int32 received = _sock.Receive( packet, bytesRead, packet.Length - bytesRead, SocketFlags.None );
                if ( received == 0 )
                {
                    throw new SocketException( (int)SocketError.ConnectionReset );
                }
                bytesRead += received;
            }

            return packet;
        }

        /// <summary>
        /// Reads one byte at a time. Non-zero bytes before the first zero are taken as ASCII text
        /// and saved for ReadAvailableAscii, and the zero and everything after it are stored as
        /// reply data; the zero is the first byte of the reply.
        /// </summary>
        public byte[] ReadBinary( Int32 numBinaryBytesToRead )
        {
            Int32 numBinaryBytesRead = 0;
            byte[] binaryData = new Byte[numBinaryBytesToRead];

            bool possibleAscii = true;

            // Keep reading until we've got all of the binary bytes
            while ( numBinaryBytesRead < numBinaryBytesToRead )
            {
                // Read a single byte from the ACR controller
                var x = Read( 1 );

                // If the buffer is empty then incoming data is either ascii or binary
                if ( possibleAscii )
                {
                    if ( 0x00 != x[0] )
                    {
                        _asciiBuffer.Append( System.Text.Encoding.ASCII.GetString( x ) );

                        // Continue reading
                        continue;
                    }
                    else
                    {
                        // Anything after a 0 must be binary data
                        possibleAscii = false;
                    }
                }

                // Once binary data has started, later zero or non-zero bytes all count as binary,
                // so the reply must always open with a zero byte.
                possibleAscii = false;

                // Fill in the binary stream
                binaryData[numBinaryBytesRead] = x[0];

                // Advance our count
                ++numBinaryBytesRead;
            }

            return binaryData;
        }

        /// <summary>
        /// Text saved by binary reads, followed by the bytes waiting on the socket, which are text
        /// when no binary reply is outstanding.
        /// </summary>
        public string ReadAvailableAscii()
        {
            if ( IsConnected && _sock.Available > 0 )
            {
                _asciiBuffer.Append( Encoding.ASCII.GetString( Read( _sock.Available ) ) );
            }
            string asciiString = _asciiBuffer.ToString();
            // Setting the length to 0 clears the buffer, so each piece of text is handed out only
            // once.
            _asciiBuffer.Length = 0;
            return asciiString;
        }

        // Writes the given byte array to the ACR controller
        // The byte array is padded to be a multiple of 4 bytes in length
        public void Write( Byte[] bytes )
        {
            // Compute a padded length for the message we want to send
            Int32 paddedLength = PaddedLength( bytes.Length );

            // Create the packet buffer
            Byte[] packet = new Byte[paddedLength];

            for ( int i = 0; i < packet.Length; ++i )
            {
                // Copy the message bytes into the packet buffer
                if ( i < bytes.Length )
                {
                    packet[i] = bytes[i];
                }
                // Pad the result with NULL bytes to make the length divisible by 4
                else
                {
                    packet[i] = 0;
                }
            }

            int sent = 0;

            // Send may accept only part of the buffer, so the loop resends the remainder until the
            // whole packet is written.
            while ( sent < packet.Length )
            {
                var n = _sock.Send( packet, sent, packet.Length - sent, SocketFlags.None );
                sent += n;
            }
        }

        public void Write( String asciiText )
        {
            // Send the data to the Host Server
            Byte[] bytes = Encoding.ASCII.GetBytes( asciiText );

            Write( bytes );
        }

        /// <summary>
        /// The request is a zero byte, command 136 and a 16-bit parameter number, which makes 4
        /// bytes. The reply is 8 bytes: two header bytes, the echoed number and a 32-bit value. The
        /// header and echo are not checked.
        /// </summary>
        public Int32 GetLong( Int32 paramNumber )
        {
            var serializer = new EndianStructBuilder( Endianness.LittleEndian );

            serializer.AddByte( 0 );
            serializer.AddByte( 136 );
            // Numbers above 65535 are cut to their low 16 bits, so 65536 reads parameter 0.
            serializer.AddUInt16( (ushort)paramNumber );

            Write( serializer.GetBytes() );

            var response = ReadBinary(8);

            var parser = new EndianStructParser( response, Endianness.LittleEndian );

            Byte start1 = parser.GetByte();
            Byte start2 = parser.GetByte();
            UInt16 echo = parser.GetUInt16();
            Int32 responseData = parser.GetInt32();

            return responseData;
        }

        public void SetLong( Int32 paramNumber, Int32 value )
        {
            var serializer = new EndianStructBuilder( Endianness.LittleEndian );

            serializer.AddByte( 0 );
            serializer.AddByte( 137 );
            serializer.AddUInt16( (ushort)paramNumber );
            // No reply is read for a write, so no error from the controller shows up here.
            serializer.AddInt32( value );

            Write( serializer.GetBytes() );
        }

        public float GetFloat( Int32 paramNumber )
        {
            var serializer = new EndianStructBuilder( Endianness.LittleEndian );

            serializer.AddByte( 0 );
            serializer.AddByte( 138 );
            serializer.AddUInt16( (ushort)paramNumber );

            Write( serializer.GetBytes() );

            var response = ReadBinary( 8 );

            var parser = new EndianStructParser( response, Endianness.LittleEndian );

            Byte start1 = parser.GetByte();
            Byte start2 = parser.GetByte();
            UInt16 echo = parser.GetUInt16();
            float responseDataValue = parser.GetFloat();

            return responseDataValue;
        }

        public void SetFloat( Int32 paramNumber, float value )
        {
            var serializer = new EndianStructBuilder( Endianness.LittleEndian );

            serializer.AddByte( 0 );
            serializer.AddByte( 139 );
            serializer.AddUInt16( (ushort)paramNumber );
            serializer.AddFloat( value );

            Write( serializer.GetBytes() );
        }

        public Int32 GetParamAddress( Int32 paramNumber )
        {
            var serializer = new EndianStructBuilder( Endianness.LittleEndian );

            serializer.AddByte( 0 );
            serializer.AddByte( 147 );
            serializer.AddUInt16( (ushort)paramNumber );

            Write( serializer.GetBytes() );

            var response = ReadBinary(8);

            var parser = new EndianStructParser( response, Endianness.LittleEndian );

            Byte start1 = parser.GetByte();
            Byte start2 = parser.GetByte();
            UInt16 echo = parser.GetUInt16();
            Int32 responseData = parser.GetInt32();

            return responseData;
        }

        public enum AcrType : Byte
        {
            Long = 0,
            Double = 1,
            Float = 2,
        }

        /// <summary>
        /// Command 144 is followed by a type, a count and a 32-bit address. An 8-byte header comes
        /// back and is skipped, then one 4-byte item arrives for each entry in the count.
        /// </summary>
        public Object[] PeekMemory( AcrType itemType, Byte itemCount, Int32 address )
        {
            var serializer = new EndianStructBuilder( Endianness.LittleEndian );

            serializer.AddByte( 0 );
            serializer.AddByte( 144 );
            serializer.AddByte( (Byte)itemType );
            serializer.AddByte( itemCount );
            serializer.AddInt32( address );

            Write( serializer.GetBytes() );

            var response = ReadBinary(8);

            const int itemSize = 4;

            Object[] result = new Object[itemCount];

            var converter = new EndianBitConverter( Endianness.LittleEndian );

            for ( Int32 i = 0; i < itemCount; ++i )
            {
                byte[] itemBytes = Read( itemSize );

                if ( AcrType.Long == itemType )
                {
                    result[i] = converter.BytesToInt32( itemBytes, 0 );
                }
                else if ( AcrType.Float == itemType )
                {
                    result[i] = converter.BytesToFloat( itemBytes, 0 );
                }
                else if ( AcrType.Double == itemType )
                {
                    result[i] = converter.BytesToFloat( itemBytes, 0 );
                }
            }

            return result;
        }

        /// <summary>
        /// This packet starts with the command byte itself and has no leading zero, so the bit
        /// number is sent as the second and third bytes.
        /// </summary>
        public void SetBit( Int32 bitNumber )
        {
            var serializer = new EndianStructBuilder( Endianness.LittleEndian );

            // 28 = "Set Bit"
            serializer.AddByte( 28 );
            serializer.AddUInt16( (ushort)bitNumber );
            serializer.AddByte( 0 );

            Write( serializer.GetBytes() );
        }

        public void ClearBit( Int32 bitNumber )
        {
            var serializer = new EndianStructBuilder( Endianness.LittleEndian );

            // 29 = "Clear Bit"
            serializer.AddByte( 29 );
            serializer.AddUInt16( (ushort)bitNumber );
            serializer.AddByte( 0 );

            Write( serializer.GetBytes() );
        }

        private Int32 PaddedLength( Int32 numBytes)
        {
            // Integer division rounds down to a multiple of 4, and any remainder adds 4 more; 9
            // gives 8, then 12.
            var length = 4 * ( numBytes / 4 );

            if ( numBytes > length )
            {
                length += 4;
            }

            return length;
        }
    }
}
