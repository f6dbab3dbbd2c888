/*
 * Four exposure states, plus a packed result struct that gives one state per CCD and a
 * waiting-for-trigger flag.
 */
using System.Runtime.InteropServices;

namespace TalviRen.Hardware.SBIG {
	public enum SbigExposureStatus {
		Idle,
        Unknown,
        Exposing,
        Complete
    }
    /// <summary>
    /// Pack=1 places the fields with no padding between them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct SbigExposureStatusResult {
        public SbigExposureStatus ImagingCcd, TrackingCcd;
        public bool IsWaitingForTrigger;
	}
}
