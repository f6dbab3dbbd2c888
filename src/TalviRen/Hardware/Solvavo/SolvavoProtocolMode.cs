/*
 * Two protocol modes: the direct PC port is 0 and hand control pass-through is 1.
 */
using System.IO.Ports;
using NLog;

namespace TalviRen.Hardware.Solvavo
{
    public enum SolvavoProtocolMode {
        PCPort = 0,
        HandControlPassthru = 1
    }
}
