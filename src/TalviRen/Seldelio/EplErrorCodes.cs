using System;
using System.Collections.Generic;
using System.Linq;

namespace TalviRen.Seldelio
{
    /// <summary>
    /// Lookup of fieldbus drive error codes to readable text, used when building
    /// SeldelioEplException messages.
    /// </summary>
    public class EplErrorCodes
    {
        /// <summary>
        /// Shared static table: an entry added or changed at runtime is seen by every caller. Keys
        /// group by high word: 0x0000 start-up errors, 0x0503 to 0x0504 SDO protocol, 0x0601 to
        /// 0x0609 object access and parameters, 0x0800 general and application errors.
        /// </summary>
        public static Dictionary<int, string> CodeDescription = new Dictionary<int, string>() {
            {0x00000000, "No error" },
            {0x00000001, "Management Node (MN) encountered an Object Dictionary error during start" },
            {0x00000002, "Invalid user-supplied node count. The number of nodes provided in P37376 does not match the number of nodes found." },
            {0x00000003, "Error in user-supplied external node data" },
            {0x00000004, "External node encountered an Object Dictionary error during start" },
            {0x00000005, "Unexpected external node found during start" },
            {0x00000006, "Error in Service Data Object (SDO)" },
            {0x00000007, "Internal error in EPL cycle start" },
            {0x05030000, "Toggle Bit was not alternated" },
            {0x05040000, "SDO protocol timeout" },
            {0x05040001, "Client/server command designator invalid or unknown" },
            {0x05040002, "Unknown block size (block mode only)" },
            {0x05040003, "Unknown block number (block mode only)" },
            {0x05040004, "CRC error (block mode only)" },
            {0x05040005, "Outside of memory" },

            {0x06010000, "Access to this object is not supported" },
            {0x06010001, "Attempted read access to a write only object" },
            {0x06010002, "Attempted write access to a read only object" },
            {0x06020000, "The object does not exist in the object directory" },
            {0x06040041, "The object cannot be mapped in a PDO" },
            {0x06040042, "The size and number of the mapped objects exceeds the maximum PDO length" },
            {0x06040043, "General parameter incompatibility" },
            {0x06040047, "General incompatibility in the device" }, // General internal compatibility reason 
            {0x06060000, "Access infringement due to a hardware error" },
            {0x06070010, "Data type does not fit, length of the service parameter does not fit" },
            {0x06070012, "Data type does not fit, length of the service parameter too large" },
            {0x06070013, "Data type does not fit, length of the service parameter too small" },
            {0x06090011, "Subindex does not exist" },
            {0x06090030, "Outside parameter value range (only for write access operations)" },
            {0x06090031, "Parameter value too large" },
            {0x06090032, "Parameter value too small" },       
            {0x06090036, "Maximum value smaller than minimum value" },

            {0x08000000, "General error" },
            {0x08000020, "Date cannot be transmitted or saved" }, // Data cannot be transferred or stored to application 
            {0x08000021, "Date cannot be transmitted or saved due to local device management" }, // Data cannot be transferred or stored to the application because of local control 
            {0x08000022, "Date cannot be transmitted or stored due to device status" }, // Data cannot be transferred or stored to the application because of the present device state 
            {0x08000023, "Dynamic generation of the object directory is impossible or no object directory exists (the object directory is created from a file and an error occurs due to a defective file)" }, // Object dictionary dynamic generation fails or no object dictionary is present (e.g. object dictionary is generated from file and generation fails because of an file error) 
        };

        /// <summary>
        /// Never returns null. An unknown code gives text such as "Code 100663296 not found", in
        /// decimal (0x06000000), unlike the eight-digit hex that SeldelioEplException appends.
        /// </summary>
        public static string GetDescription(int errorCode)
        {
            if (CodeDescription.ContainsKey(errorCode))
            {
                return CodeDescription[errorCode];
            }
            else
            {
                // Unknown codes are reported, not thrown, so one unlisted code does not hide the
                // original failure.
                return string.Format("Code {0} not found", errorCode);
            }
        }
    }
}
