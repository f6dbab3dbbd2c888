/*
 * Tests build COM objects through ComClass<T>.Create from interfaces that carry a ProgId, then
 * drive them through those interfaces: camera properties and events, filter-wheel positions and
 * the ASCOM chooser. After Dispose or Close a call fails with InvalidOperationException. A ProgId
 * that nobody registers, or an interface without one, fails at Create with an exception that says
 * why.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using TalviRen.ComWrappers;
using TalviRen.ComWrappers.ASCOM;
using TalviRen.SafeComWrapper;
using Xunit;

namespace TalviRen.Tests
{
    public class ComWrapperTests
    {
        [Fact]
        public void DrivesACcdSoftCamera()
        {
            var camera = ComClass<ICcdSoft_Camera>.Create();
            var events = new List<string>();
            CcdSoftCameraEventHandler handler = (id, ccd, value, p1, p2) => events.Add(id + ":" + value);
            camera.CameraEvent += handler;
            camera.Connect();
            camera.ExposureTime = 2.5;
            camera.Frame = CcdSoftFrameType.Dark;
            Assert.Equal(CcdSoftFrameType.Dark, camera.Frame);
            camera.TakeImage();
            Assert.Equal(1, camera.IsExposureComplete);
            Assert.Equal(new[] { "1:Exposure complete (2.5 s, frame 3)" }, events.ToArray());
            Assert.Equal(1024, camera.WidthInPixels);

            // Once the handler is removed, a second exposure adds no event.
            camera.CameraEvent -= handler;
            camera.TakeImage();
            Assert.Single(events);
            camera.Dispose();
            Assert.Throws<InvalidOperationException>(() => camera.TakeImage());
            // Abort throws MissingMethodException rather than the disposed error.
            Assert.Throws<MissingMethodException>(() => camera.Abort());
        }

        [Fact]
        public void DrivesAnApogeeFilterWheel()
        {
            var wheel = ComClass<IApogee_FilterWheel>.Create();
            wheel.Init(Apn_Interface.Apn_Interface_USB, Apn_Filter.Apn_Filter_AFW50_5R, 0);
            Assert.Equal(5, wheel.MaxPositions);
            wheel.Position = 4;
            Assert.Equal(4, wheel.Position);
            // The AFW50_5R wheel reports five positions, so 6 is out of range.
            Assert.Throws<ArgumentOutOfRangeException>(() => wheel.Position = 6);
            wheel.Close();
            Assert.Throws<InvalidOperationException>(() => wheel.Position);
        }

        [Fact]
        public void ChoosesAnAscomDriver()
        {
            var chooser = ComClass<IDriverHelper_Chooser>.Create();
            chooser.DeviceType = "Focuser";
            Assert.Equal("Focuser", chooser.DeviceType);
            Assert.Equal("ASCOM.Simulator.Focuser", chooser.Choose("ASCOM.Simulator.Focuser"));
            // Choose with no argument gives an empty string.
            Assert.Equal("", chooser.Choose());
        }

        [ComProgId("Nobody.Provides.This")]
        public interface IMissingDriver
        {
            void Start();
        }

        public interface INoProgId
        {
        }

        [Fact]
        public void MissingProgIdsGiveClearErrors()
        {
            // The COMException message names the ProgId that could not be found.
            var x = Assert.Throws<COMException>(() => ComClass<IMissingDriver>.Create());
            Assert.Contains("Nobody.Provides.This", x.Message);
            Assert.Throws<ArgumentException>(() => ComClass<INoProgId>.Create());
        }
    }
}
