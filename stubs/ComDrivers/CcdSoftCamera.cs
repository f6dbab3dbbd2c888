// Stand-in for the CCDSoft camera's COM automation object ("CCDSoft.Camera"), a vendor program
// and camera that are not here. It carries that ProgId so SafeComWrapper.ComClass<T>.Create()
// finds it where there is no COM. A plain stand-in: TakeImage completes the exposure at once and
// raises CameraEvent; no image is made.
using System;
using System.Runtime.InteropServices;

namespace ComDrivers
{
    public delegate void CameraEventHandler(int eventId, int whichCcd, string value, int lparam1, int lparam2);

    [ProgId("CCDSoft.Camera")]
    public class CcdSoftCamera : IDisposable
    {
        /// <summary>
        /// The event id this stand-in raises when an exposure completes.
        /// </summary>
        public const int ExposureCompleteEventId = 1;

        private bool _connected;

        public event CameraEventHandler CameraEvent;

        public double ExposureTime { get; set; }

        /// <summary>
        /// Frame type: 1 light, 2 bias, 3 dark, 4 flat.
        /// </summary>
        public int Frame { get; set; } = 1;

        public int IsExposureComplete { get; private set; }

        public int WidthInPixels { get { return 1024; } }

        public int HeightInPixels { get { return 1024; } }

        public void Connect()
        {
            _connected = true;
        }

        public void TakeImage()
        {
            if (!_connected)
            {
                throw new InvalidOperationException("Camera is not connected");
            }
            IsExposureComplete = 1;
            var handler = CameraEvent;
            if (handler != null)
            {
                handler(ExposureCompleteEventId, 0, "Exposure complete (" + ExposureTime + " s, frame " + Frame + ")", 0, 0);
            }
        }

        public void Dispose()
        {
            _connected = false;
        }
    }
}
