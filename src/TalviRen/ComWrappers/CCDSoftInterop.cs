/*
 * Declares the camera interface for a CCDSoft COM object, together with its event delegate and
 * frame-type enumeration. The interface inherits an event interface whose attribute names an event
 * sink type and an interface GUID. It also inherits IDisposable, so callers can release it with
 * using or Dispose.
 */
using System;

namespace TalviRen.ComWrappers
{
    /// <summary>
    /// Each event carries an id, a CCD index, a string value and two integer parameters.
    /// </summary>
    public delegate void CcdSoftCameraEventHandler(int eventId, int whichCcd, string value, int lparam1, int lparam2);

    /// <summary>
    /// Numbering starts at 1, so default(CcdSoftFrameType), which is 0, matches no named member.
    /// </summary>
    public enum CcdSoftFrameType
    {
        Light = 1,
        Bias = 2,
        Dark = 3,
        Flag = 4
    }

    [SafeComWrapper.ComEvents(typeof(CcdSoftCameraEventSink), "5BD6706A-D2D8-412E-A76D-480FA4491597")]
    public interface ICcdSoftCameraEvents
    {
        event CcdSoftCameraEventHandler CameraEvent;
    }

    [SafeComWrapper.ComProgId("CCDSoft.Camera")]
    public interface ICcdSoft_Camera : ICcdSoftCameraEvents, IDisposable
    {
        /// <summary>
        /// Asynchronous and IsExposureComplete are ints rather than bools, so callers compare them
        /// with numbers.
        /// </summary>
        int Asynchronous { get; set; }

        void TakeImage();
        void Abort();

        void Connect();
        void Disconnect();

        int WidthInPixels { get; }
        int HeightInPixels { get; }
        double Temperature { get; }

        int IsExposureComplete { get; }
        string ExposureStatus { get; }

        double ExposureTime { get; set; }
        CcdSoftFrameType Frame { get; set; }
        string Status { get; set; }
        int State { get; }

        int Subframe { get; set; }
        int SubframeLeft { get; set; }
        int SubframeTop { get; set; }
        int SubframeRight { get; set; }
        int SubframeBottom { get; set; }

        // Binning
        int BinX { get; set; }
        int BinY { get; set; }

        int FilterIndexZeroBased { get; set; }
        int lNumberFilters { get; }
        /// <summary>
        /// Filter names are fetched one index at a time; lNumberFilters gives the count.
        /// </summary>
        string get_szFilterName(int index);
    }
}
