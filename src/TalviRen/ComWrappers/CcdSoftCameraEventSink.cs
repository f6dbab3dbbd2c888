/*
 * Once passed to a COM connection point, this object receives the camera's dispatch call with ID 1
 * through the explicit ICameraEventSource method. It hands all five arguments unchanged to
 * whatever managed CameraEvent handlers are attached. ClassInterfaceType.None exposes no class
 * interface of its own, only the source interface.
 */
using System.Runtime.InteropServices;

namespace TalviRen.ComWrappers
{
    /// <summary>
    /// Receives the CCDSoft camera's COM event (source interface 5BD6706A-...) and raises it as
    /// ICcdSoftCameraEvents.CameraEvent.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class CcdSoftCameraEventSink : CcdSoftCameraEventSink.ICameraEventSource
    {
        [ComImport]
        [Guid("5BD6706A-D2D8-412E-A76D-480FA4491597")]
        [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        public interface ICameraEventSource
        {
            [DispId(1)]
            void CameraEvent(int eventId, int whichCcd, string value, int lparam1, int lparam2);
        }

        public event CcdSoftCameraEventHandler CameraEvent;

        void ICameraEventSource.CameraEvent(int eventId, int whichCcd, string value, int lparam1, int lparam2)
        {
            // The delegate is read into a local once, so the null test and the call see the same
            // handler list even if handlers change meanwhile. With no handlers attached, the COM
            // event is dropped.
            var handler = CameraEvent;
            if (handler != null)
            {
                handler(eventId, whichCcd, value, lparam1, lparam2);
            }
        }
    }
}
