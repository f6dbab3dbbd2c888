/*
 * Five parity settings with implicit values 0 to 4, with None first.
 */
namespace TalviRen.Serial.Mono
{
    public enum Parity
    {
        None,
        Odd,
        Even,
        Mark,
        Space
    }
}
