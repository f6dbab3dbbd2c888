using System;
using System.Collections.Generic;
using System.Globalization;
using TalviRen.ComWrappers;
using TalviRen.Hardware.Seldelio;

namespace TalviRen
{
    // Handles all the details of talking with ComAcrServer proper (Seldelio) Compax3 library)
    // Also 'knows' a lot about ACR library function/parameter/bit numbers
    public class AcrController
    {
        private IComAcrServer_Channel _acr;

        public AcrController()
        {
            _acr = SafeComWrapper.ComClass<IComAcrServer_Channel>.Create();
        }

        public AcrController(IComAcrServer_Channel acr)
        {
            _acr = acr;
        }

        // Set the COM object that this library should use.  This is used for unit testing; it should not be called
        //  in non-test code unless you know what you're doing.
        public void SetComAcrServerChannel(IComAcrServer_Channel acr)
        {
            _acr = acr;
        }

        public event DataWaitingEventHandler DataWaiting
        {
            add { _acr.DataWaiting += value; }
            remove { _acr.DataWaiting -= value; }
        }

        // Connect to the drive via TCP/IP Ethernet.
        public void Connect(string ipAddress)
        {
            // This is the controller's IP address
            _acr.bstrIP = ipAddress;

            // Port 0 is always passed to Connect; only the IP address set above selects the
            // controller.
            int commPort = 0;

            // Try pinging the controller - if it does not respond, fail with a timeout
            try
            {
                _acr.EthernetPing();
            }
            catch
            {
                // Any ping failure is reported as a timeout, and the original exception is
                // dropped.
                throw new TimeoutException("Failed to ping controller");
            }

            // Connect processes exceptions internally, so we can't trust this alone
            _acr.Connect(3, commPort);
        }

        public void Disconnect()
        {
            _acr.Disconnect();
        }

        public bool IsOffline { get { return _acr.isOffline; } }
        public string Read()
        {
            return _acr.Read();
        }

        public void Write(string textToSend)
        {
            _acr.Write(textToSend);
        }

        public void WriteLine(string lineToSend)
        {
            Write(lineToSend + "\r\n");
        }

        public bool TestConnect()
        {
            return _acr.TestConnect();
        }

        public string ComAcrServerVersion { get { return _acr.bstrVersion; } }

        // Extract a single bit from a single int
        public static bool ExtractBitFromInt(int bitPosition, int intValue)
        {
            // shift bit of interest to the right until it's in position 0, then mask off anything higher
            return ((intValue >> bitPosition) & 1) == 1;
        }

        // Get a parameter number and bit position for a given bit number
        public static void GetAcrBitParameterAndPosition(int bitNumber, out int parameterNumber, out int bitPosition)
        {
            // Bits are packed 32 per parameter starting at P4096, so bit 70 maps to P4098 (4096 +
            // 70/32) at position 6 (70 % 32). Negative bit numbers are not handled.
            parameterNumber = 4096 + (bitNumber / 32);
            bitPosition = bitNumber % 32;
        }

        // Retrieve a parameter, in raw COM form (could be a double, int, etc)
        public object[] GetParamsRaw(params int[] parameters)
        {
            // Convert all integers to strings in preparation for joining them with commas
            List<string> strParams = new List<string>();

            // Each number becomes a "P<n>" token, so {12288, 12289} is sent as "P12288,P12289". An
            // empty array sends an empty string.
            foreach (int p in parameters)
                strParams.Add("P" + p.ToString());

            string paramsAllCommas = string.Join(",", strParams.ToArray());

            // Get the value
            return (object[])_acr.GetACRCustom(paramsAllCommas);
        }

        // Retrieve parameters, in double form
        public double[] GetParams(params int[] parameters)
        {
            // Only int and float values are accepted; any other boxed type throws instead of being
            // converted.
            object[] rawResult = GetParamsRaw(parameters);
            var rval = new List<double>();
            foreach (var rawObj in rawResult)
            {
                if (rawObj is int)
                {
                    rval.Add((int)rawObj);
                }
                else if (rawObj is float)
                {
                    rval.Add((float)rawObj);
                }
                else
                {
                    throw new InvalidCastException("Unexpected type returned from ACR library: " + rawObj.GetType());
                }
            }
            return rval.ToArray();
        }

        // Retrieve parameters and identify them by their index
        public Dictionary<int, double> GetParamsByIndex(params int[] parameters)
        {
            var rval = new Dictionary<int, double>();
            var values = GetParams(parameters);
            for (int i = 0; i < values.Length; ++i)
            {
                // Results are matched to requests by position. A parameter number given twice
                // keeps only its last value in the dictionary.
                int paramNumber = parameters[i];
                double paramValue = values[i];
                rval[paramNumber] = paramValue;
            }
            return rval;
        }

        // Retrieve parameters, forcing them to float
        public float[] GetParamsFloat(params int[] parameters)
        {
            object[] rawResult = GetParamsRaw(parameters);
            var rval = new List<float>();
            foreach (var rawObj in rawResult)
            {
                // Unboxing requires the boxed value to be exactly a float, so an int result throws
                // InvalidCastException here. Use GetParams when the type is not known.
                float coercedValue = (float)rawObj;
                rval.Add(coercedValue);
            }
            return rval.ToArray();
        }

        // Retrieve parameters, forcing them to int
        public int[] GetParamsInt(params int[] parameters)
        {
            object[] rawResult = GetParamsRaw(parameters);
            var rval = new List<int>();
            foreach (var rawObj in rawResult)
            {
                // As with floats, unboxing throws if the controller returned a float for this
                // parameter.
                rval.Add((int)rawObj);
            }
            return rval.ToArray();
        }

        public object GetParamRaw(int parameter)
        {
            return GetParamsRaw(parameter)[0];
        }

        public double GetParam(int parameter)
        {
            return GetParams(parameter)[0];
        }

        public float GetParamFloat(int parameter)
        {
            return GetParamsFloat(parameter)[0];
        }

        public int GetParamInt(int parameter)
        {
            return GetParamsInt(parameter)[0];
        }

        // Set a parameter to a float value.  Cannot use SetParm because it needs to know in advance whether it is a float or an integer.
        public void SetParamFloat(int parameterNumber, double parameterValue)
        {
            // The value is narrowed from double to float before it is sent, so precision beyond
            // float is lost.
            _acr.SetParmFloat(parameterNumber, (float)parameterValue, true);
        }

        // Set a parameter to an integer value.  Cannot use SetParm because it needs to know in advance whether it is a float or an integer.
        public void SetParamInt(int parameterNumber, int parameterValue)
        {
            _acr.SetParmLong(parameterNumber, parameterValue, true);
        }

        // Get a bit by its bit number
        public bool GetBit(int bitNumber)
        {
            // Convert bit number into parameter number and bit position
            int parameterNum, bitPos;
            GetAcrBitParameterAndPosition(bitNumber, out parameterNum, out bitPos);

            // Retrieve the integer containing the bit we want
            int paramValue = GetParamInt(parameterNum);

            // Extract the bit we want and return it
            return ExtractBitFromInt(bitPos, paramValue);
        }

        // Set a bit by its bit number
        public void SetBit(int bitNumber, bool bitValue)
        {
            // Writes use the bit number directly; only reads go through the parameter and position
            // mapping.
            _acr.SetFlag(bitNumber, bitValue, true);
        }

        // Get a bit by its index, provided its bit number
        // See Compax3 manual page 53 for more info on these
        public Dictionary<int, bool> GetBitsByIndex(params int[] bitNumbers)
        {
            var rval = new Dictionary<int, bool>();
            var values = GetBits(bitNumbers);
            // Duplicate bit numbers collapse into a single dictionary entry.
            for (int i = 0; i < bitNumbers.Length; ++i)
            {
                int paramNumber = bitNumbers[i];
                bool paramValue = values[i];
                rval[paramNumber] = paramValue;
            }
            return rval;
        }


        // Get a bit by its index, provided its bit number
        // See Compax3 manual page 53 for more info on these
        public bool[] GetBits(params int[] bitNumbers)
        {
            // To minimize COM interactions, we will read one integer at a time and set multiple bits that live in that integer

            // For each bit, record its parameter number and position
            var paramNumbers = new List<int>();
            var positions = new List<int>();

            // Also record a list of distinct parameter numbers and build up a dictionary where we can look them up
            var paramNumberToIndex = new Dictionary<int, int>();
            var distinctParamNumbers = new List<int>();

            // Loop over all bit numbers
            foreach (int bitNumber in bitNumbers)
            {
                // Convert bit number into parameter number and bit position
                int parameterNum, bitPos;
                GetAcrBitParameterAndPosition(bitNumber, out parameterNum, out bitPos);

                // Save the param number and position in our two-parallel-array data structure
                paramNumbers.Add(parameterNum);
                positions.Add(bitPos);

                // If we haven't seen this parameter number before, save it in the distinctParamNumbers structure
                if (!paramNumberToIndex.ContainsKey(parameterNum))
                {
                    // The stored index points into distinctParamNumbers, so it also indexes the
                    // paramValues array read below.
                    paramNumberToIndex[parameterNum] = distinctParamNumbers.Count;
                    distinctParamNumbers.Add(parameterNum);
                }
            }

            // Now perform all the necessary parameter reads
            int[] paramValues = GetParamsInt(distinctParamNumbers.ToArray());

            // Loop over all bits one more time and extract from the parameters the bits we want
            var rval = new List<bool>();
            // Output order and length follow the bitNumbers argument, duplicates included, even
            // though each parameter word is read only once.
            for (int bitIndex = 0; bitIndex < paramNumbers.Count; ++bitIndex)
            {
                var parameterNum = paramNumbers[bitIndex];
                var bitPos = positions[bitIndex];
                var paramIndex = paramNumberToIndex[parameterNum];

                // Extract the bit we want and return it
                bool bitValue = ExtractBitFromInt(bitPos, paramValues[paramIndex]);
                rval.Add(bitValue);
            }
            return rval.ToArray();
        }

        // Initiates an SDO value read
        public void BeginGetSdoValue(int nodeId, int eplIndex, int eplSubindex, SdoDataType dataType)
        {
            // Set params
            SetParamInt(AcrParameter.SdoTransferNodeId, nodeId);
            SetParamInt(AcrParameter.SdoTransferIndexNumber, eplIndex);
            SetParamInt(AcrParameter.SdoTransferSubIndexNumber, eplSubindex);
            SetParamInt(AcrParameter.SdoTransferDataType, (int)dataType);

            // Set bit
            SetBit(AcrBit.GetViaSdoTransfer, true);
            // The timestamp is taken only after all the writes and the bit set, so the write
            // latency does not count toward the timeout.
            LastSdoTransferStartTimeUtc = DateTime.UtcNow;
        }

        // Checks whether the SDO value read initiated by BeginGetSdoValue is done
        public bool IsGetSdoComplete { get { return !GetBit(AcrBit.GetViaSdoTransfer); } }

        // Returns the result value of an SDO read initiated by BeginGetSdoValue.  The SDO read must already be complete, do not call
        // unless IsGetSdoComplete is true.
        public double FinishGetSdoValue()
        {
            // The error code and the data are read in a single call, so they come from the same
            // snapshot.
            object[] results = GetParamsRaw(AcrParameter.EplOperationErrorCode, AcrParameter.SdoTransferData);
            int errorCode = (int)results[0];
            if (errorCode != 0)
            {
                throw new Seldelio.SeldelioEplException("Error retrieving SDO value", errorCode);
            }
            if (results[1] is float)
                return (float)results[1];
            // Any result that is not a float is unboxed as int, which throws if it is some other
            // type.
            return (int)results[1];
        }

        // Convenience method wrapping BeginGetSdoValue/FinishGetSdoValue.  Blocks until read is complete.
        public double GetSdoValue(int nodeId, int eplIndex, int eplSubindex, SdoDataType dataType, double timeoutSeconds)
        {
            BeginGetSdoValue(nodeId, eplIndex, eplSubindex, dataType);
            while (!IsGetSdoComplete)
            {
                // The clock runs from LastSdoTransferStartTimeUtc, so starting another SDO
                // transfer from elsewhere during this wait resets this timeout.
                if (SecondsSinceLastSdoTransferStart > timeoutSeconds)
                {
                    throw new TimeoutException(string.Format("GetSdoValue timeout {0}, {1}", SecondsSinceLastSdoTransferStart, timeoutSeconds));
                }
                System.Threading.Thread.Sleep(10);
            }
            return FinishGetSdoValue();
        }

        // Initiates an SDO value write
        public void BeginSetSdoValue(int nodeId, int eplIndex, int eplSubindex, SdoDataType dataType, int newValue, params int[] additionalValues)
        {
            // Set params
            SetParamInt(AcrParameter.SdoTransferNodeId, nodeId);
            SetParamInt(AcrParameter.SdoTransferIndexNumber, eplIndex);
            SetParamInt(AcrParameter.SdoTransferSubIndexNumber, eplSubindex);
            SetParamInt(AcrParameter.SdoTransferDataType, (int)dataType);
            SetParamInt(AcrParameter.SdoTransferData, newValue);

            // At most 8 extra values are written, after newValue.
            for (int i = 0; (i < additionalValues.Length) && i < 8; i++)
            {
                SetParamInt(AcrParameter.SdoTransferData + 1 + i, additionalValues[i]);
            }

            // Set bit
            SetBit(AcrBit.SendViaSdoTransfer, true);
            LastSdoTransferStartTimeUtc = DateTime.UtcNow;            
        }

        // Checks whether the SDO value write initaited by BeginSetSdoValue is done
        public bool IsSetSdoComplete { get { return !GetBit(AcrBit.SendViaSdoTransfer); } }

        // Call when IsSetSdoComplete becomes true to finish the value write operation.  Will throw exception
        // if an error occurred.
        public void FinishSetSdoValue()
        {
            int errorCode = GetParamInt(AcrParameter.EplOperationErrorCode);
            if (errorCode != 0)
            {
                throw new Seldelio.SeldelioEplException("Error setting SDO value", errorCode);
            }
        }

        // Convenience method wrapping BeginSetSdoValue/FinishSetSdoValue.  Blocks until value write is complete.
        public void SetSdoValue(int nodeId, int eplIndex, int eplSubindex, SdoDataType dataType, double timeoutSeconds, int value, params int[] additionalValues)
        {
            BeginSetSdoValue(nodeId, eplIndex, eplSubindex, dataType, value, additionalValues);
            while (!IsSetSdoComplete)
            {
                if (SecondsSinceLastSdoTransferStart > timeoutSeconds)
                {
                    throw new TimeoutException("SetSdoValue timeout");
                }
                System.Threading.Thread.Sleep(10);
            }
            FinishSetSdoValue();
        }

        // The time at which the last SDO transfer was started.  Really for internal use only, but exposing in case needed for external
        // access to our polling-based timeout scheme
        public DateTime LastSdoTransferStartTimeUtc { get; private set; }

        /// <summary>
        /// The value is measured against DateTime.MinValue before any transfer has started, so it
        /// is very large at that point.
        /// </summary>
        public double SecondsSinceLastSdoTransferStart { get { return (DateTime.UtcNow - LastSdoTransferStartTimeUtc).TotalSeconds; } }

        // After reading a Compax3 value, this will be set to remember what type of data the read contained
        // so we know how to interpret the returned data.
        public C3DataType DataTypeFromGetCompax3Value { get; private set; }

        // Unpack the packed index/subindex format and call GetCompax3Value normally
        public object GetCompax3Value(int nodeId, int packedC3Parameter)
        {
            int c3Index, c3Subindex;
            Compax3Parameter.Unpack(packedC3Parameter, out c3Index, out c3Subindex);
            return GetCompax3Value(nodeId, c3Index, c3Subindex);
        }

        // A strange value type, so we do it ourselves
        public object GetCompax3Value(int nodeId, int c3Index, int c3Subindex)
        {
            // Note: we need to set SDO transfer length manually, but only need to do it once
            SetParamInt(AcrParameter.SdoTransferExpectedLength, 20);

            // set normal sdo params to call S-0-0051. Lower bits are C3 index, bits 16 and up are C3 subindex
            int setValue = 0x03000000 | (c3Subindex << 16) | c3Index;
            BeginSetSdoValue(nodeId, 0x2200, 0, SdoDataType.String, setValue);

            // wait for going into error state, read timed out error
            while (!IsSetSdoComplete)
            {
                // This loop spins without sleeping for up to 1 second, unlike the 10 ms polling in
                // GetSdoValue.
                if (SecondsSinceLastSdoTransferStart > 1.0)
                {
                    throw new TimeoutException("C3 Read Timeout step 1");
                }
            }
            FinishSetSdoValue();

            // set sdo reset params to call S-0-0052 C3 Result
            BeginGetSdoValue(nodeId, 0x2201, 0, SdoDataType.String);
            while (!IsGetSdoComplete)
            {
                if (SecondsSinceLastSdoTransferStart > 1.0)
                {
                    throw new TimeoutException("C3 Read Timeout step 2");
                }
            }
            // The result is discarded. This call only checks the error code, and the actual
            // payload is read as raw memory below.
            FinishGetSdoValue();

            // Retrieve response over SDO
            int[] response = GetSdoResponseValues();

            // C3 data type is the lower byte (little endianness, obv)
            int c3Datatype = (response[0] & 0xFF);

            // The third byte is the string length
            int c3DataLength = (response[0] >> 16) & 0xFF;

            // Get the remaining data values
            int data1 = response[1];
            int data2 = response[2];

            int shiftNum = 8; // bits

            DataTypeFromGetCompax3Value = (C3DataType)c3Datatype;

            // string - we'll return a string
            // bytes - we'll return a string containing hex bytes
            if (c3Datatype == 0x00 || c3Datatype == 0x01)
            {
                string outString = "";

                // Read the bytes from the response values, highest byte first
                for (int index = 0; index < (c3DataLength) && index < 16; index++)
                {
                    // Four bytes per word, high byte first. Byte 5 comes from response[2], bits 16
                    // to 23.
                    int wordIndex = 1 + index / 4;
                    int bitShift = 8 * (3 - (index % 4));
                    byte chr = (byte)(response[wordIndex] >> bitShift);

                    if (c3Datatype == 0x00)
                    {
                        // string mode - decode as ascii
                        outString += System.Convert.ToChar(chr).ToString();
                    }
                    else if (c3Datatype == 0x01)
                    {
                        // bytes mode - show hex values
                        outString += chr.ToString("X2") + " ";
                    }
                }

                // trim space if in byte mode
                if (c3Datatype == 0x01)
                {
                    outString = outString.TrimEnd();
                }

                return outString;
            }
            // iii - we'll return a signed integer
            else if (c3Datatype == 0x02)
            {
                int outInt = 0;

                // only using data1 - cast to int32 will cause sign extension, which is expected
                outInt = data1 >> shiftNum; // 24 bit int, signed
                return outInt;
            }
            else if (c3Datatype == 0x05)
            {
                // 48 bits: data1 forms the top 32 bits and the upper 16 bits of data2 form the
                // bottom 16.
                long outLongInt = (((long)data1) << 16) | (((long)data2 >> 16) & 0xFFFF);
                return outLongInt;
            }
            // signed real - we'll return a double
            else if (c3Datatype == 0x03)
            {
                // The 24-bit raw value is mapped onto [0, 2] and then wrapped to (-1, 1]. A raw
                // value of 0x800000 gives about 1.0000001, which is above 1, so it becomes
                // -0.9999999.
                double outDouble = 2 * ((data1 >> shiftNum) / (double)0xFFFFFF);
                if (outDouble > 1)
                {
                    outDouble -= 2;
                }
                return outDouble;
            }
            else if (c3Datatype == 0x06)
            {
                long dataLong = (((long)data1) << 16) | (((long)data2 >> 16) & 0xFFFF);
                double outDouble = 2 * (dataLong / (double)0xFFFFFFFFFFFF);
                if (outDouble > 1)
                {
                    outDouble -= 2;
                }
                return outDouble;
            }
            // unsigned real - we'll return a double
            else if (c3Datatype == 0x07)
            {
                // This is 24.24 fixed point. The integer part is the top 24 bits of data1, and the
                // fraction is the low byte of data1 joined with the high 16 bits of data2, divided
                // by 2^24.
                int intPart = ((data1 >> shiftNum) & 0xFFFFFF);
                int fpPart = (((data1 & 0xFF) << 16) + ((data2 >> 16) & 0xFFFF));
                double fpDouble = fpPart / (double)16777216;
                double outDouble = intPart + fpDouble;
                // The integer part is two's-complement 24-bit, so 0xFFFFFF.8 gives -0.5.
                if (outDouble >= (double)(1 << 23))
                {
                    return (outDouble - (1 << 24));
                }
                return outDouble;
            }
            else
            {
                throw new NotImplementedException("SDO data type " + c3Datatype + " not implemented");
            }
        }


        // Returns all 8 SDO values.  Normally only the first one would be used, but in C3 parameter reads for example it's useful to see
        // all 8.
        public int[] GetSdoResponseValues()
        {
            int index = 0;
            int responseAddr = _acr.GetParmAddr(AcrParameter.SdoTransferData);
            var rawValues = (object[])_acr.GetACRMemory(index, responseAddr, 8);
            var vals = new int[rawValues.Length];
            for (int i = 0; i < vals.Length; ++i) vals[i] = (int)rawValues[i];
            return vals;
        }


        // Set a Compax3 value.  Timeout defaults to Seldelio's default (1 second)
        public void SetCompax3Value(int nodeId, int c3Index, int c3Subindex, object value, C3DataType c3Type)
        {
            SetCompax3Value(nodeId, c3Index, c3Subindex, value, c3Type, 1000.0);
        }

        // Set a Compax3 value.  Specify a custom timeout in milliseconds.  Must be between 100 and 1000 msec to work.
        public void SetCompax3Value(int nodeId, int c3Index, int c3Subindex, object value, C3DataType c3Type, double timeoutMsec)
        {
            double doubleValue = 0;

            // Values of any type other than double or int leave doubleValue at 0.
            if (value is double) doubleValue = (double)value;
            else if (value is int) doubleValue = (int)value;

            // Note: we need to set SDO transfer length manually, but only need to do it once
            SetParamInt(AcrParameter.SdoTransferExpectedLength, 20);

            // Note: this library basically knows about all the Compax3 index/subindex combinations it needs, so
            //  we currently require the caller to know the conversion and pass it in

            // set normal sdo params to call S-0-0051. Lower bits are C3 index, bits 16 and up are C3 subindex
            int setValue = 0x04000000 | (c3Subindex << 16) | c3Index;

            // Coerce value based on type
            if (c3Type == C3DataType.I24)
            {
                // The I24 value goes into the top 24 bits of the data word; the low byte is zero.
                SetParamInt(AcrParameter.SdoTransferData2, (int)doubleValue << 8);
            }
            else if (c3Type == C3DataType.REAL)
            {
                var userVal = doubleValue;

                // check valid signed integer
                if (userVal < -(1 << 23) || userVal >= (1 << 23))
                {
                    throw new ArgumentOutOfRangeException("C3 REAL values must be between -8388608 and +8388608. Received: " + userVal);
                }

                // correct for negative int
                if (userVal < 0)
                {
                    // A negative number is shifted into 24-bit two's-complement; -0.5 becomes
                    // 16777215.5, encoded as integer 0xFFFFFF and fraction 0x800000.
                    userVal += 0x1000000;
                }
                // get the integer part
                var shiftVal = (int)(userVal);
                // get remainder to get fp val
                var remVal = ((int)(((1 << 24) * (userVal - (int)(userVal)))) & 0xFFFFFF);
                // set data value, shift int and fp parts into position
                var data1Value = (shiftVal << 8) + (remVal >> 16);
                // shift 16 bits to fill the upper bytes of the next param
                var data2Value = (int)((remVal << 16) & 0xFFFFFFFF);
                SetParamInt(AcrParameter.SdoTransferData2, data1Value);
                SetParamInt(AcrParameter.SdoTransferData3, data2Value);
            }
            else if (c3Type == C3DataType.F24)
            {
                if (doubleValue <= -1 || doubleValue >= 1)
                {
                    throw new ArgumentOutOfRangeException("F24 value must be between -1 and +1");
                }

                // The drive's two's-complement fraction, as GetCompax3Value decodes it: (-1, 1)
                // maps to a signed 24-bit value that is shifted into the top 24 bits.
                var shiftedValue = (int)(doubleValue / 2 * 0xFFFFFF);

                shiftedValue <<= 8;
                SetParamInt(AcrParameter.SdoTransferData2, shiftedValue);
            }
            else
            {
                throw new NotImplementedException("Datatype not yet implemented: " + c3Type);
            }

            // Data2 and Data3 must already be set before this call, because BeginSetSdoValue only
            // writes the command word to SdoTransferData.
            BeginSetSdoValue(nodeId, 0x2200, 0, SdoDataType.String, setValue);

            // wait for going into error state, read timed out error
            while (!IsSetSdoComplete)
            {
                if (SecondsSinceLastSdoTransferStart > timeoutMsec / 1000.0)
                {
                    throw new TimeoutException("C3 Write Timeout step 1");
                }
            }
            FinishSetSdoValue();
        }

        // Retrieve all three firmware numbers at once
        public void GetFirmware(out int firmwareMajor, out int firmwareMinor, out int firmwareRev)
        {
            int firmware = (int)GetParam(AcrParameter.BoardFirmwareVersion);

            // Firmware is an integer, but it encodes three different numbers: the major version, then two digits of minor version, then two digits of revision.
            firmwareMajor = firmware / 10000;
            // 20304 gives major 2, minor 3, revision 4.
            firmwareMinor = (firmware / 100) % 100;
            firmwareRev = firmware % 100;
        }

        // Get the Status Word 1
        public int GetStatusWord1(int nodeId)
        {
            return (int)GetSdoValue(nodeId, 0x6041, 0, SdoDataType.U16, 1.0);
        }

        // Get the value found when commutating.
        public double GetCommutationOffset(int nodeId)
        {
            // The unboxing throws unless the Compax3 type decodes to a double (REAL or F24 kinds).
            return (double)GetCompax3Value(nodeId, 690, 1);
        }

        // Get the physical movement made during commutation.
        public double GetCommutationMovement(int nodeId)
        {
            return (double)GetCompax3Value(nodeId, 690, 2);
        }

        // Get the max speed reached during commutation.
        public double GetCommutationMaxSpeed(int nodeId)
        {
            return (double)GetCompax3Value(nodeId, 690, 3);
        }

        // Time for commutation movements.
        public double GetCommutationElapsedTimeSeconds(int nodeId)
        {
            // Convert raw value to seconds
            int timeMsec = (int)GetCompax3Value(nodeId, 690, 4);
            // Dividing by 2000 means a raw value of 1000 gives 0.5 s, which implies the raw unit
            // is half a millisecond rather than msec.
            return timeMsec / 2e3;
        }

        // Number of commutation iterations.
        public int GetCommutationIterations(int nodeId)
        {
            // not a double...
            return (int)GetCompax3Value(nodeId, 690, 5);
        }

        // Tell the drive to execute an ACR program
        public void RunProgram(int progNumber)
        {
            SetBit(AcrBit.RunProgram(progNumber), true);
        }

        // Tell the drive to halt a certain ACR program
        public void HaltProgram(int progNumber)
        {
            SetBit(AcrBit.HaltProgram(progNumber), true);
        }

        // Tell the drive to start running an EPL network (Ethernet Powerlink)
        public void StartEplNetwork()
        {
            SetBit(AcrBit.StartEplNetwork, true);
        }

        // Tell the drive to stop running an EPL network
        public void StopEplNetwork()
        {
            SetBit(AcrBit.ResetEplNetwork, true);
        }

        // Get whether an EPL network is operational
        public bool IsEplNetworkRunning { get { return GetBit(AcrBit.EplNetworkOperational); } }

        // Start the CAN network. remapPioToXio specifies whether to use PIOs too (x-2 devices) - false is good nearly all the time.
        public void StartCanNetwork(bool remapPioToXio)
        {
            if (remapPioToXio)
            {
                SetParamInt(AcrParameter.RemapDigitalIoBits, 1);
            }
            else
            {
                SetParamInt(AcrParameter.RemapDigitalIoBits, 0);
            }
            SetBit(AcrBit.StartCanNetwork, true);
        }

        // Stop the CAN network
        public void StopCanNetwork()
        {
            SetBit(AcrBit.ResetCanNetwork, true);
        }

        // Ask the drive to enable/disable one of its physical amplifiers (drive enable)
        public void SetDriveEnabled(int axis, bool shouldEnable)
        {
            // The jog is stopped first, so the amplifier state never changes while a jog bit is
            // still set.
            JogOff(axis);

            SetBit(AcrBit.DriveEnableOutput(axis), shouldEnable);
        }

        // Get whether the drive is currently asking for one of its physical amplifiers to be enabled (drive enable)
        public bool IsDriveEnabled(int axis)
        {
            return GetBit(AcrBit.PhysicalDriveEnableState(axis));
        }

        // Send a one-shot signal to the drive asking it to reset
        public void ResetDrive(int axis)
        {
            SetBit(AcrBit.DriveReset(axis), true);
        }

        // Determine whether a drive reset signal has been cleared by the drive (reset complete)
        public bool IsResetComplete(int axis)
        {
            return !GetBit(AcrBit.DriveReset(axis));
        }

        // HALT! - This is a clean way to stop the machine before a COM disconnect, etc. 
        // Will only kill motion - the Enable switch will still work as normal.
        public void KillAllMotion()
        {
            // The raw control character 0x18 is sent without a line ending.
            Write("\x18");
        }

        // Clear all kills (recover from a HALT!)
        // Will only recover motion - the Enable switch will still work as normal.
        public void ClearAllKills()
        {
            Write("\x19");
        }

        // Get the 'C3 Error Code'
        public int GetCompax3ErrorCode(int axis)
        {
            return GetParamInt(AcrParameter.Compax3ErrorCode(axis));
        }

        // Get the actual position, in 'ticks' (must scale before converting to mm/s)
        public int GetActualPositionTicks(int axis)
        {
            return GetParamInt(AcrParameter.ActualPosition(axis));
        }

        // Scale between ticks and mm/s
        public float GetEncoderScalingFactor(int axis)
        {
            return GetParamFloat(AcrParameter.PositionScaleFactor(axis));
        }

        // Get the 'Following Error'.
        public int GetFollowingError(int axis)
        {
            return GetParamInt(AcrParameter.FollowingError(axis));
        }

        // Get the final output level (current command) of an axis.
        public float GetFinalOutputLevel(int axis)
        {
            return GetParamFloat(AcrParameter.FinalOutputSignal(axis));
        }

        // Read the unlatched motion enable input
        public bool IsHaltButtonPressed
        {
            get { return GetBit(AcrBit.UnlatchedMotionEnableInput); }
        }

        public void ResetCommutation(int axis)
        {
            // Node IDs are one higher than axis numbers here.
            SetCompax3Value(axis + 1, 2190, 10, 1, C3DataType.I24);
        }

        public void SetJogVelocity(int axis, double velocity)
        {
            SetParamFloat(AcrParameter.JogVelocitySetting(axis), velocity);
        }

        public void SetJogAcceleration(int axis, double acceleration)
        {
            SetParamFloat(AcrParameter.JogAccelerationSetting(axis), acceleration);
        }

        public void SetJogDeceleration(int axis, double deceleration)
        {
            SetParamFloat(AcrParameter.JogDecelerationSetting(axis), deceleration);
        }

        public void SetJogJerk(int axis, double jerk)
        {
            SetParamFloat(AcrParameter.JogJerkSetting(axis), jerk);
        }

        public void SetJogParams(int axis, double absoluteVelocity, double acceleration, double deceleration, double jerk)
        {
            SetJogVelocity(axis, absoluteVelocity);
            SetJogAcceleration(axis, acceleration);
            SetJogDeceleration(axis, deceleration);
            SetJogJerk(axis, jerk);
        }

        // Start an indefinite jog.
        // axis (i): the axis number, depending on the controller model
        // absoluteVelocity (d): Speed in mm/s
        // acceleration, deceleration, jerk (d): accel/decel/jerk in mm/s^2/mm/s^3
        // isForward: indicates whether we should go in the positive (forward) direction
        // This function only starts the jog; stop the jog with JogOff.
        public void Jog(int axis, double absoluteVelocity, double acceleration, double deceleration, double jerk, bool isForward)
        {
            SetJogParams(axis, absoluteVelocity, acceleration, deceleration, jerk);
            if (isForward)
            {
                // The opposite direction bit is cleared before the new one is set, so both bits
                // are never on at the same time.
                SetBit(AcrBit.JogReverse(axis), false);
                SetBit(AcrBit.JogForward(axis), true);
            }
            else
            {
                SetBit(AcrBit.JogForward(axis), false);
                SetBit(AcrBit.JogReverse(axis), true);
            }
        }

        // Start a jog, with the sign of the velocity indicating direction
        public void Jog(int axis, double velocity, double acceleration, double deceleration, double jerk)
        {
            // Zero velocity counts as forward.
            if (velocity < 0) Jog(axis, -velocity, acceleration, deceleration, jerk, false);
            else Jog(axis, velocity, acceleration, deceleration, jerk, true);
        }

        // Stop an indefinite jog, decelerating to zero using the deceleration and jerk set when the jog started
        public void JogOff(int axis)
        {
            SetBit(AcrBit.JogForward(axis), false);
            SetBit(AcrBit.JogReverse(axis), false);
        }

        // Stop an indefinite jog, using the deceleration and jerk provided
        public void JogOff(int axis, double deceleration, double jerk)
        {
            // jjogdec (d): deceleration in mm/s^2
            SetParamFloat(AcrParameter.JogDecelerationSetting(axis), deceleration);
            // sjogjerk (d): jerk in mm/s^3
            SetParamFloat(AcrParameter.JogJerkSetting(axis), jerk);
            JogOff(axis);
        }

        // Generate the coordinates for the axis's current physical position and synchronize to that physical position.
        public void SyncJogCoordinates(int axis)
        {
            int actualPositionParam = AcrParameter.ActualPosition(axis);
            int scaleFactorParam = AcrParameter.PositionScaleFactor(axis);
            // Position is sent as actual ticks over the scale factor, by parameter reference.
            string msg = string.Format("JOG RES AXIS{0} (P{1}/P{2})", axis, actualPositionParam, scaleFactorParam);
            WriteLine(msg);
        }

        // sjogabs (d): Absolute position (in mm) to jog to
        // Move an axis along its ACR coordinate system to an absolute position. Has
        // special meaning - see Compax3's MC/command reference.
        public void JogAbs(int axis, double position)
        {
            // The position is formatted with the invariant culture, so the controller always gets
            // a decimal point.
            string msg = string.Format(CultureInfo.InvariantCulture, "JOG ABS AXIS{0} ({1})", axis, position);
            WriteLine(msg);
        }

        public double GetRmsCurrentAmps(int axis, double referenceCurrentAmps)
        {
            // get this axis's final output level
            // final output level of doutput is in +-10V, must /0.3/100 get to [-1,1], which is then scaled by reference
            var fRegPercent = GetFinalOutputLevel(axis) / 0.30517 / 100.0;
            return fRegPercent * referenceCurrentAmps;
        }
    }
}
