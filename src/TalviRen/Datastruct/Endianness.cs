/*
 * Names the two byte orders, with LittleEndian first so it is the default zero value.
 */
namespace TalviRen.Datastruct {
	public enum Endianness {
		LittleEndian,
		BigEndian
	}
}
