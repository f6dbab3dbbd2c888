namespace TalviRen.Datastruct {
	/// <summary>
	/// Reads primitive values one after another from a byte array in the given byte order.
	/// </summary>
	public class EndianStructParser {
		private readonly byte[] _data;
		private readonly EndianBitConverter _converter;
		private int _position;

		public EndianStructParser( byte[] data, Endianness endianness ) {
			_data = data;
			_converter = new EndianBitConverter( endianness );
		}

		public byte GetByte() {
			return _data[_position++];
		}

		public ushort GetUInt16() {
			var value = _converter.BytesToUInt16( _data, _position );
			_position += 2;
			return value;
		}

		public int GetInt32() {
			var value = _converter.BytesToInt32( _data, _position );
			_position += 4;
			return value;
		}

		public float GetFloat() {
			var value = _converter.BytesToFloat( _data, _position );
			_position += 4;
			return value;
		}
	}
}
