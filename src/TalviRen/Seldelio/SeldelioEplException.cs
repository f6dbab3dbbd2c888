/*
 * Exception for fieldbus drive errors that keeps the raw code and builds its message from the
 * caller's text, the code's description and the code in hex.
 */
using System;

namespace TalviRen.Seldelio
{
    public class SeldelioEplException: Exception
    {
        /// <summary>
        /// Code 0x05040000 appends "(Description: SDO protocol timeout; EPL Code: 05040000)" after
        /// two spaces.
        /// </summary>
        public SeldelioEplException(string message, int eplErrorCode)
            : base(String.Format("{0}  (Description: {1}; EPL Code: {2})", 
                                 message, 
                                 EplErrorCodes.GetDescription(eplErrorCode), 
                                 eplErrorCode.ToString("X8"))
            )
        {
            EplErrorCode = eplErrorCode;
        }

        public int EplErrorCode { get; private set; } 
    }
}
