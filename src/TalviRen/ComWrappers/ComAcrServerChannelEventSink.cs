/*
 * The COM server calls DataWaiting on the nested dispatch interface, and the explicit
 * implementation passes that call on to the .NET DataWaiting event with no arguments.
 */
using System.Runtime.InteropServices;

namespace TalviRen.ComWrappers
{
    /// <summary>
    /// Receives the ACR server's COM DataWaiting event (source interface 957F976B-...) and raises
    /// it as IComAcrServerChannelEvents.DataWaiting.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class ComAcrServerChannelEventSink : ComAcrServerChannelEventSink.IDataWaitingSource
    {
        [ComImport]
        [Guid("957F976B-D90E-47E8-94FD-6C4A35FE19B5")]
        [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        public interface IDataWaitingSource
        {
            /// <summary>
            /// DispId 1 is the dispatch number the server's event call has to use to reach this
            /// method.
            /// </summary>
            [DispId(1)]
            void DataWaiting();
        }

        public event DataWaitingEventHandler DataWaiting;

        void IDataWaitingSource.DataWaiting()
        {
            // The delegate is copied first so that an unsubscribe between the null check and the
            // call cannot leave it null.
            var handler = DataWaiting;
            if (handler != null)
            {
                handler();
            }
        }
    }
}
