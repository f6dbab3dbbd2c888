namespace TalviRen.Hardware.Seldelio
{
    /// <summary>
    /// Type of a controller parameter value as stored on the wire.
    /// </summary>
    public enum AcrParameterType
    {
        /// <summary>
        /// Invalid or missing parameter type (internal)
        /// </summary>
        Unknown = -1,
        /// <summary>
        /// 4-byte (32-bit) signed integer as -parameters
        /// </summary>
        Long = 0,
        /// <summary>
        /// 4-byte (32-bit) floating-point value
        /// </summary>
        Float = 1
    }
}
