/*
 * Stop bit settings take the implicit values zero through three, in declared order.
 */
namespace TalviRen.Serial.Mono
{
    public enum StopBits
    {
        None,
        One,
        Two,
        OnePointFive
    }
}
