/*
 * Builds a byte record field by field. BitConverter turns each value into bytes in this machine's
 * order; the converter's Order then adjusts them for the chosen endianness before they are
 * appended.
 */
using System;
using System.Collections.Generic;

namespace TalviRen.Datastruct {
	/// <summary>
	/// Appends primitive values to a byte buffer in the given byte order.
	/// </summary>
	public class EndianStructBuilder {
		private readonly EndianBitConverter _converter;
		private readonly List<byte> _bytes = new List<byte>();

		public EndianStructBuilder( Endianness endianness ) {
			_converter = new EndianBitConverter( endianness );
		}

		public void AddByte( byte value ) {
			_bytes.Add( value );
		}

		public void AddUInt16( ushort value ) {
			_bytes.AddRange( _converter.Order( BitConverter.GetBytes( value ) ) );
		}

		public void AddInt32( int value ) {
			_bytes.AddRange( _converter.Order( BitConverter.GetBytes( value ) ) );
		}

		public void AddFloat( float value ) {
			_bytes.AddRange( _converter.Order( BitConverter.GetBytes( value ) ) );
		}

		/// <summary>
		/// Returns a copy: later Add calls keep growing the same buffer and do not change arrays
		/// already returned.
		/// </summary>
		public byte[] GetBytes() {
			return _bytes.ToArray();
		}
	}
}
