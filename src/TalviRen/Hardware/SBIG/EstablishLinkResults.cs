/*
 * Holds the CameraType value returned in an establish link result.
 */
namespace TalviRen.Hardware.SBIG {
	public struct EstablishLinkResults {
		public CameraType cameraType;
	}
}
