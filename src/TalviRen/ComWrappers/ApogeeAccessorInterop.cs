/*
 * Declares managed counterparts of an Apogee camera library's COM types. There are enumerations
 * for settings and states, and three interfaces for camera discovery, a camera and a filter wheel.
 * Each interface is tagged with a ProgID string through SafeComWrapper's ComProgId attribute. No
 * member here has a body. Enum members without an explicit value count up from zero in declaration
 * order, so reordering or inserting members changes the integers they stand for.
 */
namespace TalviRen.ComWrappers
{
    /// <summary>
    /// Automatic is 0 and Both is 4; the camera's BayerStartPosition property reads and writes this
    /// type.
    /// </summary>
    public enum Apn_BayerShift
    {
        Apn_BayerShift_Automatic,
        Apn_BayerShift_None,
        Apn_BayerShift_Column,
        Apn_BayerShift_Row,
        Apn_BayerShift_Both
    }

    public enum Apn_CameraMode
    {
        Apn_CameraMode_Normal,
        Apn_CameraMode_TDI,
        Apn_CameraMode_Test,
        Apn_CameraMode_ExternalTrigger,
        Apn_CameraMode_ExternalShutter,
        Apn_CameraMode_Kinetics
    }

    /// <summary>
    /// This is the type of the camera's read-only CoolerStatus property.
    /// </summary>
    public enum Apn_CoolerStatus
    {
        Apn_CoolerStatus_Off,
        Apn_CoolerStatus_RampingToSetPoint,
        Apn_CoolerStatus_AtSetPoint,
        Apn_CoolerStatus_Revision
    }

    /// <summary>
    /// This is returned by the discovery interface's SelectedDevice.
    /// </summary>
    public enum Apn_Device
    {
        Apn_Device_Unknown,
        Apn_Device_Camera,
        Apn_Device_FilterWheel
    }

    public enum Apn_FanMode
    {
        Apn_FanMode_Off,
        Apn_FanMode_Low,
        Apn_FanMode_Medium,
        Apn_FanMode_High
    }

    /// <summary>
    /// Unknown is 0. This type is passed to the filter wheel's Init and returned by its WheelType.
    /// </summary>
    public enum Apn_Filter
    {
        Apn_Filter_Unknown,
        Apn_Filter_FW50_9R,
        Apn_Filter_FW50_7S,
        Apn_Filter_AFW30_7R,
        Apn_Filter_AFW50_5R,
        Apn_Filter_AFW25_4R
    }

    public enum Apn_FilterStatus
    {
        Apn_FilterStatus_NotConnected,
        Apn_FilterStatus_Ready,
        Apn_FilterStatus_Active
    }

    /// <summary>
    /// TEST is set to 99 explicitly, so the values are 0, 1 and 99. Casting 2 to this type gives a
    /// value that has no name.
    /// </summary>
    public enum Apn_Interface
    {
        Apn_Interface_NET,
        Apn_Interface_USB,
        Apn_Interface_TEST = 99
    }

    public enum Apn_LedMode
    {
        Apn_LedMode_DisableAll,
        Apn_LedMode_DisableWhileExpose,
        Apn_LedMode_EnableAll
    }

    /// <summary>
    /// Both LedA and LedB on the camera use this type, while LedMode uses Apn_LedMode.
    /// </summary>
    public enum Apn_LedState
    {
        Apn_LedState_Expose,
        Apn_LedState_ImageActive,
        Apn_LedState_Flushing,
        Apn_LedState_ExtTriggerWaiting,
        Apn_LedState_ExtTriggerReceived,
        Apn_LedState_ExtShutterInput,
        Apn_LedState_ExtStartReadout,
        Apn_LedState_AtTemp
    }

    public enum Apn_NetworkMode
    {
        Apn_NetworkMode_Tcp,
        Apn_NetworkMode_Udp
    }

    public enum Apn_Platform
    {
        Apn_Platform_Unknown,
        Apn_Platform_Alta,
        Apn_Platform_Ascent
    }

    /// <summary>
    /// SixteenBit is 0 and TwelveBit is 1. The camera's DataBits property takes this type, and
    /// GainTwelveBit and OffsetTwelveBit carry separate settings for the 12-bit case.
    /// </summary>
    public enum Apn_Resolution
    {
        Apn_Resolution_SixteenBit,
        Apn_Resolution_TwelveBit
    }

    /// <summary>
    /// The error states are negative (-3 to -1), Idle is 0 and the active states run from 1 to 5. A
    /// value below zero therefore always means an error, and anything from 0 up does not.
    /// </summary>
    public enum Apn_Status
    {
        Apn_Status_ConnectionError = -3,
        Apn_Status_DataError = -2,
        Apn_Status_PatternError = -1,
        Apn_Status_Idle = 0,
        Apn_Status_Exposing = 1,
        Apn_Status_ImagingActive = 2,
        Apn_Status_ImageReady = 3,
        Apn_Status_Flushing = 4,
        Apn_Status_WaitingOnTrigger = 5
    }

    /// <summary>
    /// SelectedInterface, SelectedCamIdOne and SelectedCamIdTwo have the same types as the first
    /// three parameters of IApogee_Camera2.Connect and Init, and ValidSelection is a bool that sits
    /// beside them. The Dlg* members are all settable, while the Selected* members are read-only.
    /// </summary>
    [SafeComWrapper.ComProgId("Apogee.CamDiscover")]
    public interface IApogee_CamDiscover
    {
        bool DlgCheckEthernet { get; set; }
        bool DlgCheckUsb { get; set; }
        int DlgNetworkMask { get; set; }
        bool DlgShowEthernet { get; set; }
        bool DlgShowUsb { get; set; }
        string DlgTitleBarText { get; set; }
        int SelectedCamIdOne { get; }
        int SelectedCamIdTwo { get; }
        Apn_Device SelectedDevice { get; }
        Apn_Interface SelectedInterface { get; }
        string SelectedModel { get; }
        bool ValidSelection { get; }

        void ShowDialog(bool Interactive);
    }

    /// <summary>
    /// Properties declared with only get cannot be assigned through this interface. Several
    /// settings are typed with the Apn_* enumerations above, so invalid integers need a cast to get
    /// in.
    /// </summary>
    [SafeComWrapper.ComProgId("Apogee.Camera2")]
    public interface IApogee_Camera2
    {
        int AvailableMemory { get; }
        Apn_BayerShift BayerStartPosition { get; set; }
        Apn_Interface CameraInterface { get; }
        Apn_CameraMode CameraMode { get; set; }
        string CameraModel { get; }
        string CameraSerialNumber { get; }
        bool Color { get; }
        bool ConnectionTest { get; }
        bool ContinuousImaging { get; set; }
        bool ConvertShortToLong { get; set; }
        double CoolerBackoffPoint { get; set; }
        bool CoolerControl { get; }
        double CoolerDrive { get; }
        bool CoolerEnable { get; set; }
        bool CoolerRegulated { get; }
        double CoolerSetPoint { get; set; }
        Apn_CoolerStatus CoolerStatus { get; }
        bool DataAveraging { get; set; }
        Apn_Resolution DataBits { get; set; }
        int DigitizationSpeed { get; set; }
        bool DigitizeOverscan { get; set; }
        bool DisableFlushCommands { get; set; }
        bool DisablePostExposeFlushing { get; set; }
        bool DisableShutter { get; set; }
        string DriverVersion { get; }
        bool DualReadout { get; set; }
        bool ExternalIoReadout { get; set; }
        bool ExternalShutter { get; set; }
        Apn_FanMode FanMode { get; set; }
        bool FastSequence { get; set; }
        int FirmwareVersion { get; }
        int FlushBinningV { get; set; }
        bool ForceShutterOpen { get; set; }
        double GainSixteenBit { get; }
        int GainTwelveBit { get; set; }
        bool GuideActive { get; }
        double GuideDecMinusDuration { get; set; }
        double GuideDecPlusDuration { get; set; }
        double GuideRAMinusDuration { get; set; }
        double GuideRAPlusDuration { get; set; }
        /// <summary>
        /// Image and Line are typed as object, so callers must cast or inspect what comes back.
        /// </summary>
        object Image { get; }
        int ImageCount { get; set; }
        int ImagingColumns { get; }
        int ImagingRows { get; }
        Apn_Status ImagingStatus { get; }
        double InputVoltage { get; }
        bool InterlineCCD { get; }
        int IoPortAssignment { get; set; }
        int IoPortBlankingBits { get; set; }
        int IoPortData { get; set; }
        int IoPortDirection { get; set; }
        int KineticsSectionHeight { get; set; }
        int KineticsSections { get; set; }
        double KineticsShiftInterval { get; set; }
        Apn_LedState LedA { get; set; }
        Apn_LedState LedB { get; set; }
        Apn_LedMode LedMode { get; set; }
        object Line { get; }
        int MaxBinningH { get; }
        int MaxBinningV { get; }
        double MaxExposure { get; }
        double MinExposure { get; }
        Apn_NetworkMode NetworkTransferMode { get; set; }
        int OffsetTwelveBit { get; set; }
        bool OptionBase { get; set; }
        int OverscanColumns { get; }
        int PhysicalColumns { get; }
        int PhysicalRows { get; }
        double PixelSizeX { get; }
        double PixelSizeY { get; }
        Apn_Platform PlatformType { get; }
        bool PreFlashEnable { get; set; }
        int RoiBinningH { get; set; }
        int RoiBinningV { get; set; }
        int RoiPixelsH { get; set; }
        int RoiPixelsV { get; set; }
        int RoiStartX { get; set; }
        int RoiStartY { get; set; }
        string Sensor { get; }
        bool SensorTypeCCD { get; }
        bool SequenceBulkDownload { get; set; }
        int SequenceCounter { get; }
        double SequenceDelay { get; set; }
        bool SerialASupport { get; }
        bool SerialBSupport { get; }
        bool ShutterAmpControl { get; set; }
        double ShutterCloseDelay { get; set; }
        bool ShutterState { get; }
        double ShutterStrobePeriod { get; set; }
        double ShutterStrobePosition { get; set; }
        string SystemDriverVersion { get; }
        int TDIBinningV { get; set; }
        int TDICounter { get; }
        double TDIRate { get; set; }
        int TDIRows { get; set; }
        double TempCCD { get; }
        double TempHeatsink { get; }
        double TestLedBrightness { get; set; }
        bool TriggerNormalEach { get; set; }
        bool TriggerNormalGroup { get; set; }
        bool TriggerTdiKineticsEach { get; set; }
        bool TriggerTdiKineticsGroup { get; set; }
        string Usb8051FirmwareRev { get; }
        int UsbDeviceId { get; }
        int UsbProductId { get; }
        bool VariableSequenceDelay { get; set; }

        void Close();
        /// <summary>
        /// Connect and Init take the same four arguments.
        /// </summary>
        void Connect(Apn_Interface Interface, int CamIdOne, int CamIdTwo, int Option);
        void ConvertBayerImageToRGB(int pBayerBuffer, int pRgbBuffer, int ImageWidth, int ImageHeight);
        void Expose(double Duration, bool Light);
        /// <summary>
        /// The camera register is reached through a get_/set_ method pair that takes a register
        /// number, rather than through a C# property.
        /// </summary>
        int get_CameraRegister(int RegNumber);
        void GetImage(int pImageBuffer);
        void GetLine(int pLineBuffer);
        void GuideAbort();
        void GuideDecMinus();
        void GuideDecPlus();
        void GuideRAMinus();
        void GuideRAPlus();
        void Init(Apn_Interface Interface, int CamIdOne, int CamIdTwo, int Option);
        void PauseTimer(bool PauseState);
        void ResetSystem();
        void set_CameraRegister(int RegNumber, int pVal);
        void ShowAdvancedDialog();
        void ShowIoDialog();
        void ShowLedDialog();
        void ShowTempDialog();
        void Sleep();
        /// <summary>
        /// The bool argument is named DigitizeData, next to Expose's Duration and Light arguments.
        /// </summary>
        void StopExposure(bool DigitizeData);
        void WakeUp();
    }

    /// <summary>
    /// Init takes the same Apn_Interface as the camera, plus the wheel type and a device number.
    /// Position is an int that can be read and set, alongside MaxPositions.
    /// </summary>
    [SafeComWrapper.ComProgId("Apogee.FilterWheel")]
    public interface IApogee_FilterWheel
    {
        int MaxPositions { get; }
        string Model { get; }
        int Position { get; set; }
        Apn_FilterStatus Status { get; }
        int UsbDeviceId { get; }
        string UsbFirmwareRev { get; }
        int UsbProductId { get; }
        Apn_Filter WheelType { get; }

        void Close();
        void Init(Apn_Interface Interface, Apn_Filter FilterType, int DeviceNum);
        void ShowDialog();
    }
}
