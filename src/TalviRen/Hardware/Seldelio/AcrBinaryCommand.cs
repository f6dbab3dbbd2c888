/*
 * Binary command codes with explicit gaps. Members without a value take the previous value plus
 * one, so ClrBit is 29, SetLong is 137 and Poke is 145.
 */
namespace TalviRen.Hardware.Seldelio
{
    public enum AcrBinaryCommand
    {
        NormalPacket = 0,
        Move = 4,
        FeedrateOverride = 7,
        RapidFeedrateOverride = 31,
        SetBit = 28,
        ClrBit,
        GetLong = 136,
        SetLong,
        GetFloat,
        SetFloat,
        Peek = 144,
        Poke,
        GetVariableAddress,
        GetParameterAddress,
        BinaryMaskAddress,
        BinaryMaskParameter,
        GetStreamId = 152
    }
}
