/*
 * Declares the channel interface of a ComACRServer COM object, whose DataWaiting event takes no
 * arguments. It also declares two plain enumerations in the TalviRen namespace for transport kinds
 * and data types. The channel covers connecting, raw Read and Write, memory and parameter access,
 * and flag operations.
 */
namespace TalviRen.ComWrappers
{
    public delegate void DataWaitingEventHandler();

    /// <summary>
    /// The attribute pairs the event interface with a sink type and an interface GUID.
    /// </summary>
    [SafeComWrapper.ComEvents(typeof(ComAcrServerChannelEventSink), "957F976B-D90E-47E8-94FD-6C4A35FE19B5")]
    public interface IComAcrServerChannelEvents
    {
        event DataWaitingEventHandler DataWaiting;
    }

    [SafeComWrapper.ComProgId("ComACRServer.Channel")]
    public interface IComAcrServer_Channel : IComAcrServerChannelEvents
    {
        string bstrVersion { get; }
        string bstrIP { get; set; }
        int nPort { get; set; }
        bool isOffline { get; }

        void Connect(int nTransport, int nIndex);
        void Disconnect();
        bool TestConnect();
        object GetACRCustom(string bstrRequest);
        int GetParmAddr(int nParameter);
        object[] GetACRMemory(int nType, int nAddress, int nCount);
        /// <summary>
        /// Values are passed as an object array, matching what GetACRMemory returns.
        /// </summary>
        void SetACRMemory(int nType, int nAddress, object[] values);
        bool IsFlagSet(int group, int index);
        string Read();
        void Write(string send);
        void SetFlag(int nBit, bool bValue, bool bFast);
        void SetParmFloat(int nParam, float fValue, bool bFast);
        void SetParmLong(int nParam, int nValue, bool bFast);
        void EthernetPing();
    }
}

namespace TalviRen
{
    /// <summary>
    /// The values are 0, 2, 3 and 4, with no member at 1, so they are not contiguous.
    /// </summary>
    public enum AcrTransport
    {
        Offline = 0,
        Serial = 2,
        Ethernet = 3,
        USB = 4
    };

    /// <summary>
    /// Members number from zero in declaration order.
    /// </summary>
    public enum C3DataType
    {
        ASTR,
        OSTR,
        I24,
        F24,
        ADR,
        I48,
        F48,
        REAL
    }
}
