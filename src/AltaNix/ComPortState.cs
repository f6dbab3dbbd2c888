/*
 * Three port states numbered from 1, so a default zero value matches none of them.
 */
namespace AltaNix
{
    enum ComPortState
    {
        ExistedOnStartup = 1,
        Unplugged,
        PluggedIn
    }
}
