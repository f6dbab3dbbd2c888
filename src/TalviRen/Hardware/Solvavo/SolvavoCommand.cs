/*
 * Command codes sent with SendReceiveRetry to a SolvavoAddress. All values lie between 0x01 and
 * 0xfe, so each fits in one byte, and related commands are grouped by range.
 */
namespace TalviRen.Hardware.Solvavo {
	public enum SolvavoCommand {
        /// <summary>
        /// Motor commands with the MTR_ prefix mostly occupy 0x01 to 0x49, with unused gaps such as
        /// 0x03, 0x08 to 0x0a, 0x0f and 0x14.
        /// </summary>
        MTR_GET_POS             = 0x01,
        MTR_GOTO                = 0x02,
        MTR_OFFSET_CNT          = 0x04,
        MTR_GET_MODEL           = 0x05,
        MTR_PTRACK              = 0x06,
        MTR_NTRACK              = 0x07,
        MTR_MVSWITCH            = 0x0b,
        MTR_PECTRAIN            = 0x0c,
        MTR_PECPLAY             = 0x0d,
		MTR_PECBIN				= 0x0e,
        MTR_BACKLASH_POS        = 0x10,
        MTR_BACKLASH_NEG        = 0x11,
        MTR_MVSWITCH_OVER       = 0x12,
        MTR_GOTO_OVER           = 0x13,
        MTR_TPEC_OVER           = 0x15,
        MTR_CANCEL_TPEC         = 0x16,
        MTR_GOTO_POS2           = 0x17,
        MTR_INDEX_FOUND         = 0x18,
        MTR_INDEX               = 0x19,
        MTR_SLEWLIMITMIN        = 0x1a,
        MTR_SLEWLIMITMAX        = 0x1b,
        MTR_SLEWLIMITGETMIN     = 0x1c,
        MTR_SLEWLIMITGETMAX     = 0x1d,
        /// <summary>
        /// The custom rate 9 codes form set/get pairs, with the set code even and the get code odd:
        /// 0x20/0x21 for the rate and 0x22/0x23 for its enabled flag.
        /// </summary>
        SET_CUSTOM_RATE9        = 0x20,
        GET_CUSTOM_RATE9        = 0x21,
        SET_CUSTOM_RATE9_ENABLED= 0x22,
        GET_CUSTOM_RATE9_ENABLED= 0x23,
        MTR_PMSLEW_RATE         = 0x24,
        MTR_NMSLEW_RATE         = 0x25,
        /// <summary>
        /// Codes 0x26 to 0x2b, together with 0x2e and 0x2f, cover temperature sensors and fans and
        /// sit between the motor codes.
        /// </summary>
        TEMP_GET                = 0x26,
        FANS_SET                = 0x27,
        FANS_GET                = 0x28,
        GET_TEMP_SENSOR_ROM     = 0x29,
        GET_TEMP_SENSOR_SCRATCHPAD=0x2a,
        GET_NUM_TEMP_SENSORS    = 0x2b,
        MTR_GETMEI              = 0x2c,
        MTR_SETSTOPTHRESHOLD    = 0x2d,
        GET_TEMP_SENSOR_ADDRESS = 0x2e,
        SET_TEMP_SENSOR_ADDRESS = 0x2f,
        MTR_EEPROM_READ         = 0x30,
        MTR_EEPROM_WRITE        = 0x31,
        MTR_CORDWRAP_ON         = 0x38,
        MTR_CORDWRAP_OFF        = 0x39,
        MTR_CORDWRAP_SET        = 0x3a,
        MTR_CORDWRAP_SETTING    = 0x3b,
        MTR_CORDWRAP_POSITION   = 0x3c,
        MTR_READ_POSBACKLASH    = 0x40,
        MTR_READ_NEGBACKLASH    = 0x41,
        /// <summary>
        /// The codes from 0x42 to 0x45 put both setters before both getters, so fast approach is
        /// set with 0x42 and read back with 0x44.
        /// </summary>
        MTR_SET_FAST_APPROACH   = 0x42,
        MTR_SET_SLOW_APPROACH   = 0x43,
        MTR_GET_FAST_APPROACH   = 0x44,
        MTR_GET_SLOW_APPROACH   = 0x45,
        MTR_SET_AUTOGUIDE_RATE  = 0x46,
        MTR_GET_AUTOGUIDE_RATE  = 0x47,
        MTR_SET_SWITCH_CALIBRATION=0x48,
        MTR_GET_SWITCH_CALIBRATION=0x49,
		/// <summary>
		/// Codes 0x80 to 0x84 hold a force reset and four programmer commands.
		/// </summary>
		CMD_FORCE_RESET         = 0x80,
        PROGRAMMER_ENABLE       = 0x81,
        PROGRAMMER_SOP          = 0x82,
        PROGRAMMER_DATA         = 0x83,
        PROGRAMMER_DISABLE      = 0x84,
        /// <summary>
        /// Heater commands start at 0xb0 and run through 0xb8, and COH_RESCAN jumps to 0xbf.
        /// </summary>
        COH_NUMHEATERS          = 0xb0,
        COH_ON_MANUAL           = 0xb1,
        COH_ON_ABSOLUTE         = 0xb2,
        COH_ON_RELATIVE         = 0xb3,
        COH_OFF                 = 0xb4,
        COH_REPORT              = 0xb5,
        COH_TSASSOCIATE         = 0xb6,
        COH_DETECTPOWER         = 0xb7,
        COH_POWERLOSSACTION     = 0xb8,
        COH_RESCAN              = 0xbf,
        /// <summary>
        /// The top codes from 0xee to 0xfe sit apart from the rest, and GET_VERSION at 0xfe is the
        /// highest.
        /// </summary>
        MTR_GET_STOP_DETECT     = 0xee,
        MTR_STOP_DETECT         = 0xef,
        MTR_GET_CHIPVERSION     = 0xfa,
        MTR_GET_BOOTVERSION     = 0xfb,
        MTR_GET_APPROACH_DIRECTION = 0xfc,
        MTR_APPROACH_DIRECTION  = 0xfd,
        GET_VERSION             = 0xfe
	}
}
