/*
 * Callback type given the current retry number and the maximum retry count.
 */
namespace TalviRen.Hardware.Solvavo
{
    public delegate void RetryPacketExchangeEventHandler(int retryNumber, int maxRetryCount);
}
