/*
 * Ushort SBIG command codes, numbered contiguously from 0 to 56 and then from 90 to 101; the
 * parameter and result structs in this namespace are the payloads passed alongside them.
 */
namespace TalviRen.Hardware.SBIG {
	public enum SbigCommand : ushort {
		/// <summary>
		/// CC_NULL is 0, so a default-valued command field reads as this code.
		/// </summary>
		CC_NULL							= 0,
		CC_START_EXPOSURE				= 1,
		CC_END_EXPOSURE					= 2,
		CC_READOUT_LINE					= 3,
		CC_DUMP_LINES					= 4,
		CC_SET_TEMPERATURE_REGULATION	= 5,
		CC_QUERY_TEMPERATURE_STATUS		= 6,
		CC_ACTIVATE_RELAY				= 7,
		CC_PULSE_OUT					= 8,
		CC_ESTABLISH_LINK				= 9,
		CC_GET_DRIVER_INFO				= 10,
		CC_GET_CCD_INFO					= 11,
		CC_QUERY_COMMAND_STATUS			= 12,
		CC_MISCELLANEOUS_CONTROL		= 13,
		CC_READ_SUBTRACT_LINE			= 14,
		CC_UPDATE_CLOCK					= 15,
		CC_READ_OFFSET					= 16,
		CC_OPEN_DRIVER					= 17,
		CC_CLOSE_DRIVER					= 18,
		CC_TX_SERIAL_BYTES				= 19,
		CC_GET_SERIAL_STATUS			= 20,	
		CC_AO_TIP_TILT					= 21,	
		CC_AO_SET_FOCUS					= 22,	
		CC_AO_DELAY						= 23,
		CC_GET_TURBO_STATUS				= 24,
		CC_END_READOUT					= 25,
		CC_GET_US_TIMER					= 26,
		CC_OPEN_DEVICE					= 27,
		CC_CLOSE_DEVICE					= 28,
		CC_SET_IRQL						= 29,
		CC_GET_IRQL						= 30,
		CC_GET_LINE						= 31,
		CC_GET_LINK_STATUS				= 32,
		CC_GET_DRIVER_HANDLE			= 33,
		CC_SET_DRIVER_HANDLE			= 34,
		CC_START_READOUT				= 35,
		CC_GET_ERROR_STRING				= 36,
		CC_SET_DRIVER_CONTROL			= 37,
		CC_GET_DRIVER_CONTROL			= 38,
		CC_USB_AD_CONTROL				= 39,
		CC_QUERY_USB					= 40,
		CC_GET_PENTIUM_CYCLE_COUNT		= 41,
		CC_RW_USB_I2C					= 42,
		CC_CFW							= 43,
		CC_BIT_IO						= 44,
		CC_USER_EEPROM					= 45,
		CC_AO_CENTER					= 46,
		CC_BTDI_SETUP					= 47,
		CC_MOTOR_FOCUS					= 48,
		CC_QUERY_ETHERNET				= 49,
		/// <summary>
		/// The second variants of start exposure, temperature regulation and read offset are
		/// separate codes 50 to 52. They do not replace codes 1, 5 and 16, so both forms stay valid
		/// values.
		/// </summary>
		CC_START_EXPOSURE2				= 50,
		CC_SET_TEMPERATURE_REGULATION2	= 51,
		CC_READ_OFFSET2					= 52,
		CC_DIFF_GUIDER					= 53,
		CC_COLUMN_EEPROM				= 54,
		CC_CUSTOMER_OPTIONS				= 55,
		CC_DEBUG_LOG					= 56,
		/// <summary>
		/// A gap follows 56, and codes resume at 90; values 57 to 89 have no name.
		/// </summary>
		CC_SEND_BLOCK					= 90,
		CC_SEND_BYTE					= 91,
		CC_GET_BYTE						= 92,
		CC_SEND_AD						= 93,
		CC_GET_AD						= 94,
		CC_CLOCK_AD						= 95,
		CC_SYSTEM_TEST					= 96,
		CC_GET_DRIVER_OPTIONS			= 97,
		CC_SET_DRIVER_OPTIONS			= 98,
		CC_FIRMWARE						= 99,
		CC_BULK_IO						= 100,
		/// <summary>
		/// CC_LAST_COMMAND, at 101, is the largest value and sits one above CC_BULK_IO.
		/// </summary>
		CC_LAST_COMMAND					= 101
	}
}
