using System;

namespace TalviRen.Datastruct {
	/// <summary>
	/// BitConverter with a chosen byte order instead of the machine's.
	/// </summary>
	public class EndianBitConverter {
		private readonly Endianness _endianness;

		public EndianBitConverter( Endianness endianness ) {
			_endianness = endianness;
		}

		/// <summary>
		/// Puts machine-order bytes into this converter's order, or back; the same swap does both.
		/// </summary>
		public byte[] Order( byte[] bytes ) {
			if ( BitConverter.IsLittleEndian != ( _endianness == Endianness.LittleEndian ) ) {
				Array.Reverse( bytes );
			}
			return bytes;
		}

		private byte[] Slice( byte[] data, int start, int count ) {
			var bytes = new byte[count];
			Array.Copy( data, start, bytes, 0, count );
			return Order( bytes );
		}

		public ushort BytesToUInt16( byte[] data, int start ) {
			return BitConverter.ToUInt16( Slice( data, start, 2 ), 0 );
		}

		public int BytesToInt32( byte[] data, int start ) {
			return BitConverter.ToInt32( Slice( data, start, 4 ), 0 );
		}

		public float BytesToFloat( byte[] data, int start ) {
			return BitConverter.ToSingle( Slice( data, start, 4 ), 0 );
		}
	}
}
