using System;
using System.Runtime.InteropServices;

namespace TalviRen.ComWrappers.ASCOM
{
    /// <summary>
    /// State of the dome shutter
    /// </summary>
    [Guid("8915DF3D-B055-4195-8D23-AAD7F58FDF3B")]
    public enum ShutterState
    {
        /// <summary>
        /// The shutter is "Open"
        /// </summary>
        shutterOpen = 0,
        /// <summary>
        ///  The shutter is "Closed"
        /// </summary>
        shutterClosed = 1,
        /// <summary>
        /// The shutter is in the process of moving to the "Open" position
        /// </summary>
        shutterOpening = 2,
        /// <summary>
        /// The shutter is in the process of moving to the "Closed" position
        /// </summary>
        shutterClosing = 3,
        /// <summary>
        /// A MotorError has occurred and the shutter is not in a fully "Open" or "closed" position
        /// </summary>
        shutterError = 4
    }
}
