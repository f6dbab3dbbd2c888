namespace TalviRen.Hardware.SBIG {
	/// <summary>
	/// One readout mode entry as laid out by the driver.
	/// </summary>
	public struct ReadoutInfo {
		public ReadoutBinningMode mode;//X and Y binning factor
		public ushort width;			//Imaging width (pixels)
		public ushort height;		    //Imaging height (pixels)
		public ushort gain;              //Electronic gain(e-/ADU)
		/// <summary>
		/// Example: 900 means 9.00 microns.
		/// </summary>
		public uint pixel_width;		//Pizel Width (microns x100)
		public uint pixel_height;		//Pizel Height(microns x100)
	}
}
