/*
 * Wraps one touch controller reached over three USB HID links: the touch link carries commands,
 * feature requests and input reports, the custom link carries the debug stream, and the params
 * link is created on demand. readDeviceID is meant to run first. It calls readFeatureReport and
 * then decodes firmwareId into ControllerType, FWVersion, SVNRevision and ProtocolVersion, and
 * most other methods branch on those values. The palm readers send a feature request on the touch
 * link, wait briefly, then parse the returned buffer into the palm cluster, region and water
 * arrays kept on the instance. Opening and closing the debug interface toggles
 * m_DebugInterfaceOpen after a handshake whose form depends on ProtocolVersion, and Dispose
 * releases the links, parameters and flash.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.InteropServices;
using UsbHid;
using parameters;
using flash;
using BriteFen;

namespace pelrevan
{
    public partial class CooltouchDevice : IDisposable
    {
        // state
        public bool DSP_Stopped;

        // touch reports & points
        public PensContainer m_PensContainer; // FW grabbed touches, cleaned or not depending on USB_CFG_T
        /// <summary>
        /// Sized from m_nTouchesMax once, in the constructor, so a later change through nTouchesMax
        /// does not resize it.
        /// </summary>
        public TouchesContainer m_TouchesContainer; // FW grabbed touches, cleaned or not depending on USB_CFG_T
        /// <summary>
        /// Refilled in place by ControllerGetRegions; the constructor allocates 64 entries, and
        /// slots past the decoded count are left with ID 0 and State 0.
        /// </summary>
        public PalmRegion_v2[] m_PalmRegions;
        public ushort m_PalmTxCounter;
        /// <summary>
        /// Refilled in place by ControllerGetClusters, which rejects a reply that reports more
        /// clusters than this array holds.
        /// </summary>
        public PalmCluster[] m_PalmClusters;
        /// <summary>
        /// Refilled in place by ControllerGetWaters with the same entry layout as the clusters.
        /// </summary>
        public PalmWater[] m_PalmWaters;

        // parameters
        public RandomAccessParameter[] m_RandomAccessParameters;
        /// <summary>
        /// Set only after the debug open handshake succeeds and cleared after the close handshake;
        /// both methods read it to skip work already done, and for controller type S it is flipped
        /// with no exchange at all.
        /// </summary>
        public bool m_DebugInterfaceOpen;

        public bool m_DeviceBootReady; // device ready for flash operations?
        public string m_BoardType; // ("SPECTRAL", "CAPTIVATE", "TOUCHSCREEN", ...)
        public int m_RebootDevice; // -1 when not rebooting
        public bool m_AS1623_Limit;

        //Status
        public bool Status_SoftReset;
        public bool Status_ParameterMode;
        public bool Status_FlashMode;
        public bool Status_UpdateFW;
        public bool Status_UpdatePFlash; // PARAM
        public bool Status_UpdateRefImg;
        public bool Status_RetrievePFlash; // PARAM
        public bool Status_RetrieveRefImg;
        /// <summary>
        /// IsVendorCodeValid returns 1 when this is set right after ControllerUpdateStatus returns
        /// true, and 0 when it is clear.
        /// </summary>
        public bool Status_RetrieveVCFlash;

        public bool Status_AlgoEnable;
        public bool Status_CalibrationFull;
        public bool Status_CalibrationAuto;
        public bool Status_TouchesDetected;

        public byte Status_ResetCounter;
        public ushort Status_ImgSource;

        private ushort m_currentImgSrc;

        public ushort currentImgSrc
        {
            get { return m_currentImgSrc; }
            set { m_currentImgSrc = value; }
        }

        // both input and outputs from and to usb controller
        public usbHidCommunication m_HidTouch;

        // communication with controller after having initiated debug interface
        public usbHidCommunication m_HidCustom;

        // random access parameters over USB
        public usbHidCommunication m_HidParams;

        // boot utilities
        public Flash m_Flash;

        // parameters
        public Parameters m_Parameters;
        public HeadedParameters m_HeadedParameters;

        // forms
        public FullScreen m_FullScreen;
        
        // psw
        public byte[] m_DefinedPSW;

        private ushort m_FirstCS;
        private ushort m_FirstCD;
        private ushort m_LastCS;
        private ushort m_LastCD;
        private ushort m_USB_DBG_CFG;

        private string m_ControllerType;

        /// <summary>
        /// Set through FWVersion, whose setter also rebuilds TouchDescriptor from the same string.
        /// </summary>
        private string m_FWVersion; // SChar // !!!778

        /// <summary>
        /// Holds the low 12 bits of firmwareId once readDeviceID has run; ControllerGetPens accepts
        /// type S only from revision 527, and the palm readers choose their wait or refuse the
        /// request below 0x308.
        /// </summary>
        private ushort m_SVNRevision; // !!!778 // UInt32 // !!!FULL PRELIM

        public byte SVNFwLocalModif // !!!FULL PRELIM
        {
            get { return m_SVNFwLocalModif; }
            set { m_SVNFwLocalModif = value; }
        }

        /// <summary>
        /// Top byte of firmwareId as set by readDeviceID; from 0x23 upwards the device is switched
        /// to protocol 2 with image polling.
        /// </summary>
        private byte m_AlgoVersion;
        private ushort m_SVNAlgoRevision;

        public ushort SVNAlgoRevision // !!!FULL PRELIM
        {
            get { return m_SVNAlgoRevision; }
            set { m_SVNAlgoRevision = value; }
        }

        public byte SVNAlgoLocalModif // !!!FULL PRELIM
        {
            get { return m_SVNAlgoLocalModif; }
            set { m_SVNAlgoLocalModif = value; }
        }

        public byte AlgoVersion
        {
            get { return m_AlgoVersion; }
            set { m_AlgoVersion = value; }
        }

        /// <summary>
        /// 0 from the constructor until readDeviceID sets 1 or 2; both debug interface methods do
        /// nothing for any other value, and the three palm readers return false unless it is 2.
        /// </summary>
        private byte m_ProtocolVersion;

        public byte ProtocolVersion
        {
            get { return m_ProtocolVersion; }
            set { m_ProtocolVersion = value; }
        }

        // variables that should be install/factory/vendorspecific dependent
        private byte[] m_hwSignature = new byte[256];
        private string m_FW_MoreInfo = "No more info about firmware"; // !!!778
        /// <summary>
        /// ControllerGetPens marks pen slots 0 to m_nPensMax-1 of the caller's container as drawn,
        /// so that container needs at least this many slots; the firmware status codes it decodes
        /// address slots 0 to 4.
        /// </summary>
        private byte m_nPensMax = 5;
        /// <summary>
        /// Read only when the constructor builds m_TouchesContainer.
        /// </summary>
        private byte m_nTouchesMax = 60;
        private byte m_SVNFwLocalModif = 0xFF;
        private byte m_SVNAlgoLocalModif = 0xFF;
        private uint m_NTouchPerReport = 60;
        ///////////////////////////////////////////////////////////////////////

        public byte[] hwSignature
        {
            get { return m_hwSignature; }
            set { m_hwSignature = value; }
        }

        public string FW_MoreInfo // !!!778
        {
            get { return m_FW_MoreInfo; }
            set { m_FW_MoreInfo = value; }
        }

        private uint m_serialNo;
        private uint m_hardwareId;
        /// <summary>
        /// Packed identifier read as 8 hex digits: digits 0 to 3 are the version, digit 4 the
        /// controller type, the low 12 bits the revision and the top byte the algorithm version.
        /// For 0x23102205 that is version 2.3.10, type S, revision 0x205 = 517 and algorithm 0x23.
        /// </summary>
        private uint m_firmwareId;

        public byte nTouchesMax
        {
            get { return m_nTouchesMax; }
            set { m_nTouchesMax = value; }
        }

        public byte nPensMax
        {
            get { return m_nPensMax; }
            set { m_nPensMax = value; }
        }

        public uint serialNo
        {
            get { return m_serialNo; }
            set { m_serialNo = value; }
        }

        public uint hardwareId
        {
            get { return m_hardwareId; }
            set { m_hardwareId = value; }
        }

        public uint firmwareId
        {
            get { return m_firmwareId; }
            set { m_firmwareId = value; }
        }

        public string ControllerType
        {
            get { return m_ControllerType; }
            set { m_ControllerType = value; }
        }

        /// <summary>
        /// Assigning a version also replaces TouchDescriptor with one built from the new string, so
        /// read TouchDescriptor only after the version is set.
        /// </summary>
        public string FWVersion // !!!778
        {
            get { return m_FWVersion; }
            set
            {
                m_FWVersion = value;
                TouchDescriptor = new TouchUSBDescriptor(m_FWVersion);
            }
        }

        public ushort SVNRevision // !!!778
        {
            get { return m_SVNRevision; }
            set { m_SVNRevision = value; }
        }

        public byte m_ImgStatus;

        public byte NTouchPerReport
        {
            get { return (byte)m_NTouchPerReport; }
            set { m_NTouchPerReport = value; }
        }

        //definitions
        private ushort m_FrameWidth = 48;
        private ushort m_FrameHeight = 32;
        private byte[] m_inBuffer;

        /// <summary>
        /// ControllerGetZ uses this as the row length of m_Image, so it has to match the layout of
        /// the frames stored there.
        /// </summary>
        public ushort FrameWidth
        {
            get { return m_FrameWidth; }
            set { m_FrameWidth = value; }
        }

        public ushort FrameHeight
        {
            get { return m_FrameHeight; }
            set { m_FrameHeight = value; }
        }

	    //channel-to-image mapping
        public ushort FirstCS
        {
            get { return m_FirstCS; }
            set { m_FirstCS = value; }
        }

        public ushort FirstCD
        {
            get { return m_FirstCD; }
            set { m_FirstCD = value; }
        }

        public ushort LastCS
        {
            get { return m_LastCS; }
            set { m_LastCS = value; }
        }

        public ushort LastCD
        {
            get { return m_LastCD; }
            set { m_LastCD = value; }
        }

        // configuration
        public ushort USB_DBG_CFG
        {
            get { return m_USB_DBG_CFG; }
            set { m_USB_DBG_CFG = value; }
        }

        // data
        private int[] m_Image;
        private byte m_SignedImg;

        public byte SignedImg
        {
            get { return m_SignedImg; }
        }

        /// <summary>
        /// Positions of the four scope channels A to D; each pairs with an enable flag and a
        /// 64-entry sample buffer below, and the constructor zeroes every position and clears every
        /// flag.
        /// </summary>
        private ushort m_chA_X;
        private ushort m_chA_Y;
        private ushort m_chB_X;
        private ushort m_chB_Y;
        private ushort m_chC_X;
        private ushort m_chC_Y;
        private ushort m_chD_X;
        private ushort m_chD_Y;
        
        public ushort chA_X
        {
            get { return m_chA_X; }
            set { m_chA_X = value; }
        }
        
        public ushort chA_Y
        {
            get { return m_chA_Y; }
            set { m_chA_Y = value; }
        }
        
        private bool m_chA_en;
        
        public bool chA_en
        {
            get { return m_chA_en; }
            set { m_chA_en = value; }
        }
        
        public ushort chB_X
        {
            get { return m_chB_X; }
            set { m_chB_X = value; }
        }

        public ushort chB_Y
        {
            get { return m_chB_Y; }
            set { m_chB_Y = value; }
        }

        private bool m_chB_en;

        public bool chB_en
        {
            get { return m_chB_en; }
            set { m_chB_en = value; }
        }

        public ushort chC_X
        {
            get { return m_chC_X; }
            set { m_chC_X = value; }
        }


        public ushort chC_Y
        {
            get { return m_chC_Y; }
            set { m_chC_Y = value; }
        }

        private bool m_chC_en;

        public bool chC_en
        {
            get { return m_chC_en; }
            set { m_chC_en = value; }
        }

        public ushort chD_X
        {
            get { return m_chD_X; }
            set { m_chD_X = value; }
        }

        public ushort chD_Y
        {
            get { return m_chD_Y; }
            set { m_chD_Y = value; }
        }

        private bool m_chD_en;

        public bool chD_en
        {
            get { return m_chD_en; }
            set { m_chD_en = value; }
        }
        
        private ushort m_Scope1stSampleIdx;
        
        public ushort Scope1stSampleIdx
        {
            get { return m_Scope1stSampleIdx; }
        }
        
        private ushort m_ScopeSampleNb;
        
        public ushort ScopeSampleNb
        {
            get { return m_ScopeSampleNb; }
        }
        
        /// <summary>
        /// 64-entry sample buffers, allocated again by the constructor; ReleaseResources drops
        /// them, so the ChA_Samples to ChD_Samples properties return null afterwards.
        /// </summary>
        private int[] m_ChA_Samples = new int[64];
        private int[] m_ChB_Samples = new int[64];
        private int[] m_ChC_Samples = new int[64];
        private int[] m_ChD_Samples = new int[64];
        
        public int[] ChA_Samples
        {
            get { return m_ChA_Samples; }
        }
        
        public int[] ChB_Samples
        {
            get { return m_ChB_Samples; }
        }
        
        public int[] ChC_Samples
        {
            get { return m_ChC_Samples; }
        }
        
        public int[] ChD_Samples
        {
            get { return m_ChD_Samples; }
        }
        
        /// <summary>
        /// readDeviceID sets it true for type R and for algorithm version 0x23 or above, and false
        /// when it selects protocol 1.
        /// </summary>
        private bool m_ImagePolling = false;
        private byte m_TouchFormatKey;
        private byte m_TouchFormat;
        private TouchUSBDescriptor m_touchDescriptor;
        private byte m_NBytesTouch;
        private bool m_IsParametersCleaned;
        private string m_FirmwareInfoForVendorDefined;
        private string m_FirmwareInfoForBridge;
        private string m_TouchSerialNumberForVendorDefined;
        private string m_SystemSerialNumberForVendorDefined;
        private string m_KeySerialNumberForVendorDefined;
        
        public bool ImagePolling
        {
            get { return m_ImagePolling; }
            set { m_ImagePolling = value; }
        }
        
        public RandomAccessParameter[] RandomAccessParameters
        {
            get { return m_RandomAccessParameters; }
            set { m_RandomAccessParameters = value; }
        }
        
        public bool DebugInterfaceOpen
        {
            get { return m_DebugInterfaceOpen; }
            set { m_DebugInterfaceOpen = value; }
        }
        
        public bool DeviceBootReady
        {
            get { return m_DeviceBootReady; }
            set { m_DeviceBootReady = value; }
        }
        
        public int RebootDevice
        {
            get { return m_RebootDevice; }
            set { m_RebootDevice = value; }
        }
        
        public string BoardType
        {
            get { return m_BoardType; }
            set { m_BoardType = value; }
        }
        
        public TouchUSBDescriptor TouchDescriptor
        {
            get { return m_touchDescriptor; }
            set { m_touchDescriptor = value; }
        }
        
        public byte NBytesTouch
        {
            get { return m_NBytesTouch; }
            set { m_NBytesTouch = value; }
        }
        
        public bool IsParametersCleaned
        {
            get { return m_IsParametersCleaned; }
            set { m_IsParametersCleaned = value; }
        }
        
        public string FirmwareInfoForVendorDefined
        {
            get { return m_FirmwareInfoForVendorDefined; }
            set { m_FirmwareInfoForVendorDefined = value; }
        }
        
        public string FirmwareInfoForBridge
        {
            get { return m_FirmwareInfoForBridge; }
            set { m_FirmwareInfoForBridge = value; }
        }
        
        public string TouchSerialNumberForVendorDefined
        {
            get { return m_TouchSerialNumberForVendorDefined; }
            set { m_TouchSerialNumberForVendorDefined = value; }
        }
        
        public string SystemSerialNumberForVendorDefined
        {
            get { return m_SystemSerialNumberForVendorDefined; }
            set { m_SystemSerialNumberForVendorDefined = value; }
        }
        
        public string KeySerialNumberForVendorDefined
        {
            get { return m_KeySerialNumberForVendorDefined; }
            set { m_KeySerialNumberForVendorDefined = value; }
        }
        
        public byte TouchFormatKey
        {
            get { return m_TouchFormatKey; }
            set { m_TouchFormatKey = value; }
        }
        
        public byte TouchFormat
        {
            get { return m_TouchFormat; }
            set { m_TouchFormat = value; }
        }

        /// <summary>
        /// Builds the pen and touch containers from the default size fields, creates the touch and
        /// custom links with fixed identifiers, creates the parameter and flash helpers, and zeroes
        /// the scope channels and palm arrays. Nothing is sent to the device here.
        /// </summary>
        public CooltouchDevice()
        {
            m_currentImgSrc = 0;
            m_PensContainer = new PensContainer(m_nPensMax);
            m_TouchesContainer = new TouchesContainer(m_nTouchesMax);
            m_AlgoVersion = 0x0;
            m_SVNFwLocalModif = 0xFF;
            m_SVNAlgoLocalModif = 0xFF;
            m_ProtocolVersion = 0x00;
            m_ImagePolling = false;
            m_FrameWidth = 48;
            m_FrameHeight = 32;

            // change here the vendor and device identification on the USB bus first and USB bus second
            m_HidTouch = new usbHidCommunication(0, 0x2, 0x8, 0x41, 0x0);
            // The custom link is interface 1 of the same two, with a longer output buffer.
            m_HidCustom = new usbHidCommunication(1, 0x2, 0x5FB, 0x41, 0x0);
            // Only the touch link's wake events are hooked, and CatchStartWakingUp and
            // CatchStopWakingUp re-raise them with this device as the sender.
            m_HidTouch.EventStartWakingUp += CatchStartWakingUp;
            m_HidTouch.EventStopWakingUp += CatchStopWakingUp;

            // The params link is not created here; m_HidParams stays null until
            // openRandomAccessParameters, which is why ReleaseResources checks it before
            // disposing.
            m_Parameters = new Parameters();
            m_HeadedParameters = new HeadedParameters();
            m_Flash = new Flash();

            
            m_DebugInterfaceOpen = false;

            DSP_Stopped = false;
            
            // oscilloscope
            chA_X = 0;
            chA_Y = 0;
            chA_en = false;
            m_ChA_Samples = new int[64];

            chB_X = 0;
            chB_Y = 0;
            chB_en = false;
            m_ChB_Samples = new int[64];
        
            chC_X = 0;
            chC_Y = 0;
            chC_en = false;
            m_ChC_Samples = new int[64];
        
            chD_X = 0;
            chD_Y = 0;
            chD_en = false;
            m_ChD_Samples = new int[64];

            // Each palm array gets 64 slots; the reader methods write into these slots from index
            // 0 and never replace or grow the arrays.
            m_PalmRegions = new PalmRegion_v2[64];
            m_PalmClusters = new PalmCluster[64];
            m_PalmWaters = new PalmWater[64];

            m_AS1623_Limit = false;
        }

        /// <summary>
        /// This releases the HID interfaces, the parameters and the flash, and drops the array
        /// references. m_PalmWaters is not touched here.
        /// </summary>
        private void ReleaseResources()
        {
            // Each helper is disposed only when present, since m_HidParams exists only after
            // openRandomAccessParameters has been called.
            if (m_HidTouch != null) m_HidTouch.Dispose();
            if (m_HidCustom != null) m_HidCustom.Dispose();
            if (m_HidParams != null) m_HidParams.Dispose();
            if (m_Parameters != null) m_Parameters.Dispose();
            if (m_Flash != null) m_Flash.Dispose();
            // The arrays are only unreferenced; a caller still holding an array returned earlier
            // keeps it, while the properties return null from here on.
            if (m_inBuffer != null)
            {
                m_inBuffer = null;
            }
            if (m_Image != null)
            {
                m_Image = null;
            }
            if (m_ChA_Samples != null)
            {
                m_ChA_Samples = null;
            }
            if (m_ChB_Samples != null)
            {
                m_ChB_Samples = null;
            }
            if (m_ChC_Samples != null)
            {
                m_ChC_Samples = null;
            }
            if (m_ChD_Samples != null)
            {
                m_ChD_Samples = null;
            }
            // The random access table is dropped only when it has at least one entry; an empty
            // array stays referenced.
            if (m_RandomAccessParameters != null && m_RandomAccessParameters.Length > 0)
            {
                m_RandomAccessParameters = null;
            }
            if (m_PalmRegions != null)
            {
                m_PalmRegions = null;
            }
            if (m_PalmClusters != null)
            {
                m_PalmClusters = null;
            }
        }

        //flash
        public int PFlashOperation(SetupConfigOpCode p_Operation)
        {
            // Hands both HID links and the controller type to the flash helper, so readDeviceID
            // must have set ControllerType before a flash operation is run.
            return m_Flash.PFlashOperation(p_Operation, m_HidCustom, m_HidTouch, m_ControllerType);
        }

        /// <summary>
        /// Decodes one four-byte touch entry starting at *index and advances *index past it: X then
        /// Y, each a little-endian 15-bit value, divided by 32767 to get a 0 to 1 coordinate. For
        /// bytes FF 7F 00 40, XU is 255 + 0x7F00 = 32767 giving x = 1.0, and YU is 0x4000 = 16384
        /// giving y of about 0.5. Pressure is fixed at 255 and the time is copied from the
        /// container's TimeStamp, so that must be set before entries are stored.
        /// </summary>
        private unsafe void StoreTouchReportInfo_WithoutWidthHeightInfo(ref TouchesContainer touchContainer, byte* inBuf, byte touchID, ushort* index)
        {
            ushort YU;
            ushort XU = 0;
            YU = 0;
            XU = inBuf[*index];
            *index = (ushort)(*index + 1);

            // Masking the high byte with 0x7F keeps the value within 0 to 32767, so the normalized
            // coordinate never exceeds 1.0.
            XU += (ushort)((inBuf[*index] & 0x7F) << 8);
            *index = (ushort)(*index + 1);
            YU = inBuf[*index];
            *index = (ushort)(*index + 1);

            YU += (ushort)((inBuf[*index] & 0x7F) << 8);
            *index = (ushort)(*index + 1);

            touchContainer.touches[touchID].xu = XU;
            touchContainer.touches[touchID].yu = YU;
            touchContainer.touches[touchID].x = (float)(XU / 32767.0);
            touchContainer.touches[touchID].y = (float)(YU / 32767.0);
            touchContainer.touches[touchID].z = 255;
            touchContainer.touches[touchID].t = touchContainer.TimeStamp;
        }

        /// <summary>
        /// Same decoding as the four-byte form plus one width byte and one height byte, six bytes
        /// per entry. widthHeightPosition 0 reads width and height after X and Y, and 1 reads them
        /// before. Any other value reads nothing, leaves *index unchanged and leaves the entry
        /// untouched, so callers must pass 0 or 1.
        /// </summary>
        private unsafe void StoreTouchReportInfo_WithWidthHeightInfo(ref TouchesContainer touchContainer, byte* inBuf, byte touchID, ushort* index, int widthHeightPosition)
        {
            ushort YU;
            ushort XU = 0;
            YU = 0;

            if (widthHeightPosition == 0)
            {
                XU = inBuf[*index];
                *index = (ushort)(*index + 1);
                XU += (ushort)((inBuf[*index] & 0x7F) << 8);
                *index = (ushort)(*index + 1);

                YU = inBuf[*index];
                *index = (ushort)(*index + 1);
                YU += (ushort)((inBuf[*index] & 0x7F) << 8);
                *index = (ushort)(*index + 1);
                ushort height;
                ushort width = inBuf[*index];
                *index = (ushort)(*index + 1);
                touchContainer.touches[touchID].width = width;
                height = inBuf[*index];
                *index = (ushort)(*index + 1);
                touchContainer.touches[touchID].height = height;

                touchContainer.touches[touchID].xu = XU;
                touchContainer.touches[touchID].yu = YU;
                touchContainer.touches[touchID].x = (float)(XU / 32767d);
                touchContainer.touches[touchID].y = (float)(YU / 32767d);
                touchContainer.touches[touchID].z = 255;
                touchContainer.touches[touchID].t = touchContainer.TimeStamp;
            }
            else if (widthHeightPosition == 1)
            {
                ushort height;

                ushort width = inBuf[*index];
                *index = (ushort)(*index + 1);
                touchContainer.touches[touchID].width = width;
                height = inBuf[*index];
                *index = (ushort)(*index + 1);
                touchContainer.touches[touchID].height = height;

                XU = inBuf[*index];
                *index = (ushort)(*index + 1);
                XU += (ushort)((inBuf[*index] & 0x7F) << 8);
                *index = (ushort)(*index + 1);

                YU = inBuf[*index];
                *index = (ushort)(*index + 1);
                YU += (ushort)((inBuf[*index] & 0x7F) << 8);
                *index = (ushort)(*index + 1);
                touchContainer.touches[touchID].xu = XU;
                touchContainer.touches[touchID].yu = YU;
                touchContainer.touches[touchID].x = (float)(XU / 32767d);
                touchContainer.touches[touchID].y = (float)(YU / 32767d);
                touchContainer.touches[touchID].z = 255;
                touchContainer.touches[touchID].t = touchContainer.TimeStamp;
            }
        }

        public event EventHandler EventNewImage;

        /// <summary>
        /// Opens the firmware debug interface and sets m_DebugInterfaceOpen once it is open. It
        /// returns at once when the touch link has no device, treats type S as open without any
        /// exchange, and otherwise does nothing while the flag is already set. Protocol 1 starts
        /// the custom link's reader, wakes a type T device and sends command 0x05 with value 1. It
        /// then pumps messages until m_HidCustom.isActive() returns true or Timeout passes.
        /// Protocol 2 sends 0xA5 with value 1 and sets the flag without waiting for a reply.
        /// </summary>
        public void ControllerStartDebugInterface()
        {
            // Measured against differences of Module1.clock; the stop method uses the same 2000 as
            // a literal.
            ushort Timeout = 2000;

            if (! m_HidTouch.isDeviceAttached())
            {
                return;
            }

            // For type S only the flag changes; no command reaches the device.
            if (ControllerType == "S")
            {
                m_DebugInterfaceOpen = true;
                return;
            }
            
            // execute the following procedure only if we were not informed about the read thread to be already running
            if (!m_DebugInterfaceOpen && m_HidTouch.isDeviceAttached())
            {
                if (ProtocolVersion == 1)
                {
                    // start the thread if it is not already started
                    if (!m_HidCustom.threadRunning)
                        m_HidCustom.enableStreaming();

                    // A type T device is woken first; if that fails the method returns with the
                    // custom reader already started and the flag still false.
                    if (ControllerType == "T")
                        if (!m_HidTouch.WakeUp_Device())
                            return;

                    //raise the debug interface opening event
                    if (EventDbgIFOpening != null)
                        EventDbgIFOpening(this, EventArgs.Empty);

                    Module1.Sleep(40);

                    // send a command through the usb interface to ask for opening debug interface on firmware side
                    ControllerSendCommand(m_HidTouch, 0x05, 1);

                    // from there, receipt of debug interface on host side becomes conditional to message reception within read thread
                    m_HidCustom.isActive(true);
                    // The start time is taken after the command is sent and the activity state is
                    // reset, so the window covers only the wait for the reply.
                    var start_time = Module1.clock();

                    // wait for confirmation of the debug interface opening
                    while ((! m_HidCustom.isActive()) && (Module1.clock() < (start_time + Timeout)))
                    {
                        // DoEvents keeps the UI message loop running during this busy wait, so UI
                        // handlers, including ones that call back into this device, can run here
                        // re-entrantly.
                        Application.DoEvents();
                    }
                    
                    // raise the debug interface opened event
                    if (Module1.clock() >= (start_time + Timeout))
                    {
                        // EventDbgIFOpened is raised on timeout as well, so subscribers learn
                        // whether the open worked only by checking DebugInterfaceOpen.
                        if (EventDbgIFOpened != null)
                            EventDbgIFOpened(this, EventArgs.Empty);
                    }
                    else
                    {
                        if (EventDbgIFOpened != null)
                            EventDbgIFOpened(this, EventArgs.Empty);
                        m_DebugInterfaceOpen = true;
                    }
                }
                else if (ProtocolVersion == 2)
                {
                    // Protocol 2 sends the open request as command 0xA5 on the touch link and sets
                    // the flag without checking for a reply.
                    ControllerSendCommand(m_HidTouch, 0xA5, 1);
                    m_DebugInterfaceOpen = true;
                }
            }
        }

        /// <summary>
        /// Counterpart of ControllerStartDebugInterface, clearing m_DebugInterfaceOpen after the
        /// interface is closed. For protocol 1 it sends 0x05 with value 0 and waits up to 2000
        /// clock units while m_HidCustom.isActive() stays true. On timeout it returns with the flag
        /// still set. Otherwise it pumps messages for 50 rounds of Module1.Sleep(10) before
        /// clearing the flag. Protocol 2 sends 0xA5 with value 0 and clears the flag at once.
        /// </summary>
        public void ControllerStopDebugInterface()
        {
            int r_index;

            if (!m_HidTouch.isDeviceAttached())
                return;

            if (ControllerType == "S")
            {
                m_DebugInterfaceOpen = false;
                return;
            }

            // execute the following procedure only if we were not informed about the read thread to be already running
            if (m_DebugInterfaceOpen && m_HidTouch.isDeviceAttached())
            {
                if (ProtocolVersion == 1)
                {
                    // send a command through the usb interface to ask for closing debug interface on firmware side
                    ControllerSendCommand(m_HidTouch, 0x5, 0);

                    // from there, reception of debug interface closing on host side becomes conditional to message reception within read thread
                    m_HidCustom.isActive(true);
                    var start_time = Module1.clock();

                    // wait for message reception in read thread
                    while ((m_HidCustom.isActive()) && (Module1.clock() < (start_time + 2000)))
                    {
                        Application.DoEvents();
                    }

                    // message reception or timeout exceeded
                    if (Module1.clock() >= (start_time + 2000))
                        return;

                    // wait for touch lib preperation for debug interface closed
                    for (r_index = 0; r_index < 500; r_index += 10)
                    {
                        Module1.Sleep(10);
                        Application.DoEvents();
                    }

                    m_DebugInterfaceOpen = false;
                }
                else if (ProtocolVersion == 2)
                {
                    ControllerSendCommand(m_HidTouch, 0xA5, 0);
                    m_DebugInterfaceOpen = false;
                }
            }
        }

        // device sleep/wake-up events
        public event EventHandler EventStartWakingUp;

        public event EventHandler EventStopWakingUp;

        // device debug interface opening/opened events
        public event EventHandler EventDbgIFOpening;

        public event EventHandler EventDbgIFOpened;

        // event relays
        public void CatchStartWakingUp(object Sender, EventArgs e)
        {
            // bubbling of the StartWakingUp event
            if (EventStartWakingUp != null)
                EventStartWakingUp(this, EventArgs.Empty);
        }

        /// <summary>
        /// Both relays re-raise the touch link's wake events with this device as the sender, so
        /// subscribers need no access to m_HidTouch; the original sender and arguments are not
        /// passed on.
        /// </summary>
        public void CatchStopWakingUp(object Sender, EventArgs e)
        {
            // bubbling of the StopWakingUp event
            if (EventStopWakingUp != null)
                EventStopWakingUp(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns 1 when the vendor code flag is set after a status refresh and 0 when it is
        /// clear. It returns -1 when no device is attached, the controller type is R, X or S, the
        /// protocol is not 2, or ControllerUpdateStatus fails. The refresh also updates the other
        /// Status_ fields as a side effect of this check.
        /// </summary>
        public short IsVendorCodeValid()
        {
            if (!m_HidTouch.isDeviceAttached())
            {
                return -1;
            }
            
            // rudimentary fw do not implement vendor code - return not a number by default
            if (m_ControllerType == "R" || m_ControllerType == "X" || m_ControllerType == "S")
            {
                return -1;
            }
            else if (ProtocolVersion == 2)
            {
                if (!ControllerUpdateStatus())
                {
                    return -1;
                }
                if (Status_RetrieveVCFlash)
                {
                    return 1;
                }
                else
                    return 0;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Sends a nine-byte feature request on the given link: two fixed header bytes, the low
        /// byte of sub_cmd, then six zero bytes, with the rest of the feature buffer left zero. A
        /// sub_cmd above 255 keeps only its low byte, so 0x0101 is sent as 0x01. Returns 0 when the
        /// set-feature call succeeds and -1 when it fails, in both cases after Module1.Sleep(1).
        /// </summary>
        public short SetDisablePin(usbHidCommunication hHidComm, ushort sub_cmd)
        {
            ushort index;
            byte[] feature_buff = new byte[hHidComm.getFeatureByteLength()];

            index = 0;
            feature_buff[index] = 0xC2;
            index++;
            feature_buff[index] = 0x12;
            index++;
            feature_buff[index] = (byte)sub_cmd;
            index++;
            feature_buff[index] = 0;
            index++;
            feature_buff[index] = 0;
            index++;
            feature_buff[index] = 0;
            index++;
            feature_buff[index] = 0;
            index++;
            feature_buff[index] = 0;
            index++;
            feature_buff[index] = 0;
            index++;

            // An internal code, 0 on success or 6 on failure, reduced to 0 or -1 before returning.
            byte status;
            if (hHidComm.hid_set_feature(feature_buff))
            {
                status = 0;
            }
	        else
            {
                status = 6;
            }

            Module1.Sleep(1);

            if (status == 0)
                return 0;
            else
                return -1;
        }

        /// <summary>
        /// Fills a command struct with its default framing: START depends on the firmware, CMD and
        /// LEN become 0xFF, and both PM bytes become -1, the sbyte form of 0xFF. Dividing
        /// firmwareId by 65536 keeps its upper 16 bits, the four version digits. For 0x13142205
        /// that gives 0x1314 and START 0xF1, while 0x13002205 gives 0x1300 and START 0x04.
        /// firmwareId must already be read, or the value 0 selects 0x04.
        /// </summary>
        public unsafe void initCmdStruct(DspCmdStruct* s)
        {
            if ((firmwareId / 65536) >= 0x1314) // for fw equal to 1314 and more
            {
                s->START = 0xF1;
            }
            else // for fw less than 1314
            {
                s->START = 0x04;
            }
            s->CMD = 0xFF;
            s->LEN = 0xFF;
            for (int i = 0; i < 2; i++)
                s->PM[i] = unchecked((sbyte)0xFF);
        }

        /// <summary>
        /// Overload that always uses the touch link; the debug interface methods call the
        /// three-argument form directly with m_HidTouch.
        /// </summary>
        public void ControllerSendCommand(byte cmd, ushort val)
        {
            ControllerSendCommand(m_HidTouch, cmd, val);
        }

        /// <summary>
        /// Raised by ControllerGetPens after a pen report has been decoded and copied into
        /// m_PensContainer.
        /// </summary>
        public event EventHandler EventNewTouch;

        /// <summary>
        /// Reads one input report from the touch link, stores a single pen into p_Pens, copies
        /// p_Pens into m_PensContainer and raises EventNewTouch. Each slot up to m_nPensMax is
        /// first marked drawn, so only the pen named by this report ends up with drawn false. Only
        /// types U and T, and S from revision 527, are read; other types return false at once. The
        /// report holds a status byte, a button byte, then X, Y and Z as little-endian 16-bit
        /// values. Status 2, 5, 6, 7 and 8 select slots 0 to 4.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool ControllerGetPens(PensContainer p_Pens)
        {
            ushort index = 0;
            byte i;
            byte* inBuf;
            byte readStatus;
            for (int pen_index = 0; pen_index < m_nPensMax; pen_index++)
                p_Pens.pens[pen_index].drawn = true;
            
            if (m_ControllerType == "U" || m_ControllerType == "T" || (m_ControllerType == "S" && (SVNRevision >= 527)))
            {
                // With no input report length nothing can be read; the drawn flags set above are
                // still copied into m_PensContainer before returning false.
                if (m_HidTouch.getInBufLen() == 0)
                {
                    m_PensContainer.Assign(p_Pens);
                    return false;
                }

                inBuf = (byte*)Module1.new_array((uint)(m_HidTouch.getInBufLen()));
                if (!m_HidTouch.read_bytes(inBuf, (ushort)m_HidTouch.getInBufLen()))
                {
                    Module1.delete_array(inBuf);
                    m_PensContainer.Assign(p_Pens);
                    return false;
                }

                readStatus = inBuf[index];
                index = (ushort)(index + 1);

                byte BUTTON_STATE;
                BUTTON_STATE = inBuf[index];
                index = (ushort)(index + 1);

                ushort X0, X1, Y0, Y1, Z0, Z1;

                X0 = inBuf[index];
                index = (ushort)(index + 1);
                X1 = (ushort)(inBuf[index] << 8);
                index = (ushort)(index + 1);
                Y0 = inBuf[index];
                index = (ushort)(index + 1);
                Y1 = (ushort)(inBuf[index] << 8);
                index = (ushort)(index + 1);
                Z0 = inBuf[index];
                index = (ushort)(index + 1);
                Z1 = (ushort)(inBuf[index] << 8);
                index = (ushort)(index + 1);

                // Each value is the low byte plus the high byte shifted by 8, without the 0x7F
                // mask used for touch entries, so it spans 0 to 65535. Bytes 34 12 give 0x1234 =
                // 4660 and x = 4660 / 32767, about 0.142, and any value above 32767 gives x above
                // 1.0.
                ushort X = (ushort)(X0 + X1);
                ushort Y = (ushort)(Y0 + Y1);
                ushort Z = (ushort)(Z0 + Z1);

                if (readStatus == 2) // new status for pen 0x00
                {
                    i = 0;
                }
                else if (readStatus == 5) // new status for pen 0x01
                {
                    i = 1;
                }
                else if (readStatus == 6) // new status for pen 0x02
                {
                    i = 2;
                }
                else if (readStatus == 7) // new status for pen 0x03
                {
                    i = 3;
                }
                else if (readStatus == 8) // new status for pen 0x04
                {
                    i = 4;
                }
                else
                {
                    Module1.delete_array(inBuf);
                    return false;
                }
                p_Pens.pens[i].ID = i;
                p_Pens.pens[i].xu = X;
                p_Pens.pens[i].yu = Y;
                p_Pens.pens[i].x = (float)(X / 32767.0);
                p_Pens.pens[i].y = (float)(Y / 32767.0);
                p_Pens.pens[i].z = Z;
                // Bit 0 of the button byte sets tipsw and bit 3 sets eraser, so a button byte of
                // 0x09 sets both.
                p_Pens.pens[i].tipsw = (BUTTON_STATE & 1) != 0;
                p_Pens.pens[i].eraser = (BUTTON_STATE & 8) >> 3 != 0;
                p_Pens.pens[i].drawn = false;
                // nTotal comes from the tip bit alone, 1 while the tip is down and 0 otherwise,
                // whatever the other slots hold.
                p_Pens.nTotal = (byte)(BUTTON_STATE & 1);
            }
            else
            {
                return false;
            }
            // inBuf is unmanaged memory from Module1.new_array. Every exit after the allocation must
            // hand it to Module1.delete_array.
            Module1.delete_array(inBuf);
            // store current pens
            m_PensContainer.Assign(p_Pens);
            if (EventNewTouch != null)
                EventNewTouch(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// Copies the current frame into touchImg, which must be at least as long as m_Image. With
        /// p_Premium it first calls updateImageData until that succeeds, returning false after the
        /// 21st failure; without it the copy uses whatever m_Image already holds.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ControllerGetImg(int[] touchImg, [MarshalAs(UnmanagedType.U1)] bool p_Premium)
        {
            int nbRetries;
            
            if (p_Premium)
            {
                nbRetries = 0;
                while (!updateImageData())
                {
                    nbRetries++;
                    if (nbRetries > 20)
                    {
                        return false;
                    }
                }
            }
            Array.Copy(m_Image, touchImg, m_Image.Length);
            return true;
        }

        /// <summary>
        /// Looks up one cell of m_Image in row-major order with FrameWidth as the stride, so X 5
        /// and Y 2 in a 48-wide frame read index 2 * 48 + 5 = 101. The index is cast to ushort, and
        /// one at or past m_Image.Length returns false and leaves p_Z unchanged.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ControllerGetZ(ushort p_X, ushort p_Y, ref int p_Z)
        {
            ushort index = (ushort)((p_Y * FrameWidth) + p_X);
            bool inImage;
            if (index < 0 || index >= m_Image.Length)
                inImage = false;
            else
            {
                p_Z = m_Image[index];
                inImage = true;
            }
            return inImage;
        }

        /// <summary>
        /// Fetches the palm cluster list: sends a feature request whose fifth byte is 0x07, waits,
        /// reads the reply through ControllerGetBuffer and decodes it into m_PalmClusters. It
        /// returns false when the protocol is not 2, the request or read fails, or the reply is
        /// shorter than 2 bytes. It also returns false when neither byte 0 nor byte 1 is 0x07, or
        /// when the count exceeds the array length. Every slot is reset before decoding, so no
        /// cluster from an earlier read survives a successful one.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ControllerGetClusters()
        {
            ushort index;
            byte[] ColROW;
            int i;
            byte[] dataBuf;
            byte status, Ncluster, ID;

            if (m_ProtocolVersion != 2)
            {
                return false;
            }

            dataBuf = new byte[m_HidTouch.getFeatureByteLength()];

            dataBuf[0] = 0xC2;
            dataBuf[1] = 0x01;
            dataBuf[2] = 0x9F;
            dataBuf[3] = 0x00;
            dataBuf[4] = 0x07;

            if (!m_HidTouch.hid_set_feature(dataBuf))
            {
                return false;
            }
            
            // Revisions below 0x308 (776) get a 6 ms wait before the reply is read; later ones get
            // 1 ms.
            if (SVNRevision < 0x308)
            {
                System.Threading.Thread.Sleep(6);
            }
            else
            {
                System.Threading.Thread.Sleep(1);
            }

            bool bufferRead = false;
            ColROW = ControllerGetBuffer(ref bufferRead);
            // An empty array is treated like a failed read, even when bufferRead is true.
            if (!bufferRead || ColROW.Length == 0)
            {
                return false;
            }
            index = 0;
            // Report ID - do not process / reported on custom interface
            if (ColROW.Length < 2)
            {
                return false;
            }
            else
            {
                // The report ID may come first or after one leading byte: 07 03 puts the count at
                // index 1, while xx 07 03 puts it at index 2.
                if (ColROW[index] != 0x07)
                {
                    if (ColROW[1] == 0x07)
                        index = (ushort)(index + 2);
                    else
                    {
                        return false;
                    }
                }
                else
                    index = (ushort)(index + 1);
            }

            Ncluster = ColROW[index];
            index = (ushort)(index + 1);

            // A count larger than the array is rejected before any slot is reset, so the clusters
            // from the previous successful read stay in place.
            if (Ncluster > m_PalmClusters.Length)
            {
                return false;
            }

            for (i = 0; i < m_PalmClusters.Length; i++)
            {
                m_PalmClusters[i].State = 0; /* Invalidate all cluster buffers.*/
                m_PalmClusters[i].ID = 0;
            }
            // Each entry takes 10 bytes: ID, state, then C0, R0, C1 and R1 as little-endian 16-bit
            // values. The loop stops early when fewer than 10 bytes remain or when an entry has ID
            // 0. With the count at index 1 and two clusters, the entries start at 2 and 12, and
            // the buffer must hold at least 22 bytes.
            for (i = 0; i < Ncluster && ((index + 10) <= ColROW.Length); i++)
            {
                ID = ColROW[index];
                m_PalmClusters[i].ID = ID;
                index = (ushort)(index + 1);
                // An ID of 0 ends the list; that slot keeps ID 0 and the remaining slots keep
                // their reset values.
                if (m_PalmClusters[i].ID == 0) /* invalidate buffer not used.*/
                {
                    break;
                }
                status = ColROW[index];
                m_PalmClusters[i].State = status;
                index = (ushort)(index + 1);
                m_PalmClusters[i].C0 = (ushort)((ColROW[index + 1] << 8) + ColROW[index]);
                index = (ushort)(index + 2);
                m_PalmClusters[i].R0 = (ushort)((ColROW[index + 1] << 8) + ColROW[index]);
                index = (ushort)(index + 2);
                m_PalmClusters[i].C1 = (ushort)((ColROW[index + 1] << 8) + ColROW[index]);
                index = (ushort)(index + 2);
                m_PalmClusters[i].R1 = (ushort)((ColROW[index + 1] << 8) + ColROW[index]);
                index = (ushort)(index + 2);
            }
            return true;
        }

        /// <summary>
        /// Same exchange as ControllerGetClusters with request and report ID 0x08, decoding into
        /// m_PalmRegions. Entries are 12 bytes, with a little-endian Area after the four corner
        /// values, and every slot is first reset to ID 0, State 0 and IsValid false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ControllerGetRegions()
        {
            ushort index;
            byte[] ColROW;
            int i;
            byte[] dataBuf;
            byte status;
            byte Nregions;
            byte ID;

            if (m_ProtocolVersion != 2)
            {
                return false;
            }

            dataBuf = new byte[m_HidTouch.getFeatureByteLength()];

            dataBuf[0] = 0xC2;
            dataBuf[1] = 0x01;
            dataBuf[2] = 0x9F;
            dataBuf[3] = 0x00;
            dataBuf[4] = 0x08;

            if (!m_HidTouch.hid_set_feature(dataBuf))
            {
                return false;
            }

            // The firmware needs the same wait as in ControllerGetClusters before its buffer is ready.
            if (SVNRevision < 0x308)
            {
                System.Threading.Thread.Sleep(6);
            }
            else
            {
                System.Threading.Thread.Sleep(1);
            }

            bool bufferRead = false;
            ColROW = ControllerGetBuffer(ref bufferRead);
            if (bufferRead == false || ColROW.Length == 0)
            {
                return false;
            }
            index = 0;
            // Report ID - do not process /reported on custom interface
            if (ColROW.Length < 2)
            {
                return false;
            }
            else
            {
                if (ColROW[index] != 0x08)
                {
                    if (ColROW[1] == 0x08)
                        index = (ushort)(index + 2);
                    else
                    {
                        return false;
                    }
                }
                else
                    index = (ushort)(index + 1);
            }
            Nregions = ColROW[index];
            index = (ushort)(index + 1);

            for (i = 0; i < m_PalmRegions.Length; i++)
            {
                m_PalmRegions[i].IsValid = false; /* Invalidate all region buffers.*/
                m_PalmRegions[i].State = 0;
                m_PalmRegions[i].ID = 0;
            }

            // With the count at index 1 and three regions, the entries start at 2, 14 and 26, so
            // the buffer must hold at least 26 + 12 = 38 bytes.
            for (i = 0; i < Nregions && ((index + 12) <= ColROW.Length); i++)
            {
                ID = ColROW[index];
                m_PalmRegions[i].ID = ID;
                index = (ushort)(index + 1);
                if (m_PalmRegions[i].ID == 0) /* invalidate buffer not used.*/
                {
                    break;
                }
                status = ColROW[index];
                m_PalmRegions[i].State = status;
                index = (ushort)(index + 1);
                m_PalmRegions[i].C0 = (ushort)((ColROW[index + 1] << 8) + ColROW[index]);
                index = (ushort)(index + 2);
                m_PalmRegions[i].R0 = (ushort)((ColROW[index + 1] << 8) + ColROW[index]);
                index = (ushort)(index + 2);
                m_PalmRegions[i].C1 = (ushort)((ColROW[index + 1] << 8) + ColROW[index]);
                index = (ushort)(index + 2);
                m_PalmRegions[i].R1 = (ushort)((ColROW[index + 1] << 8) + ColROW[index]);
                index = (ushort)(index + 2);
                m_PalmRegions[i].Area = (ushort)((ColROW[index + 1] << 8) + ColROW[index]);
                index = (ushort)(index + 2);
            }
            return true;
        }

        /// <summary>
        /// Same exchange with request and report ID 0x09, decoding 10-byte entries into
        /// m_PalmWaters with the cluster layout. Unlike the other two readers it returns false for
        /// SVNRevision below 0x308 and always waits 1 ms before reading.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ControllerGetWaters()
        {
            ushort index;
            byte[] ColROW;
            int i;

            byte[] dataBuf;

            byte status;
            byte Nwater;
            byte ID;

            if (m_ProtocolVersion != 2)
            {
                return false;
            }

            if (SVNRevision < 0x308)
            {
                return false;
            }

            dataBuf = new byte[m_HidTouch.getFeatureByteLength()];

            dataBuf[0] = 0xC2;
            dataBuf[1] = 0x01;
            dataBuf[2] = 0x9F;
            dataBuf[3] = 0x00;
            dataBuf[4] = 0x09;

            if (!m_HidTouch.hid_set_feature(dataBuf))
            {
                return false;
            }
            System.Threading.Thread.Sleep(1);
            bool bufferRead = false;
            ColROW = ControllerGetBuffer(ref bufferRead);
            if (bufferRead == false || ColROW.Length == 0)
            {
                return false;
            }
            index = 0;
            // Report ID - do not process /reported on custom interface
            if (ColROW.Length < 2)
            {
                return false;
            }
            else
            {
                if (ColROW[index] != 0x09)
                {
                    if (ColROW[1] == 0x09)
                        index = (ushort)(index + 2);
                    else
                    {
                        return false;
                    }
                }
                else
                    index = (ushort)(index + 1);
            }

            Nwater = ColROW[index];
            index = (ushort)(index + 1);

            if (Nwater > m_PalmWaters.Length)
            {
                return false;
            }

            for (i = 0; i < m_PalmWaters.Length; i++)
            {
                m_PalmWaters[i].State = 0; /* Invalidate all cluster buffers.*/
                m_PalmWaters[i].ID = 0;
            }
            for (i = 0; i < Nwater && ((index + 10) <= ColROW.Length); i++)
            {
                ID = ColROW[index];
                m_PalmWaters[i].ID = ID;
                index = (ushort)(index + 1);
                if (m_PalmWaters[i].ID == 0) /* invalidate buffer not used.*/
                {
                    break;
                }

                status = ColROW[index];
                m_PalmWaters[i].State = status;
                index = (ushort)(index + 1);
                m_PalmWaters[i].C0 = (ushort)((ColROW[index + 1] << 8) + ColROW[index]);
                index = (ushort)(index + 2);
                m_PalmWaters[i].R0 = (ushort)((ColROW[index + 1] << 8) + ColROW[index]);
                index = (ushort)(index + 2);
                m_PalmWaters[i].C1 = (ushort)((ColROW[index + 1] << 8) + ColROW[index]);
                index = (ushort)(index + 2);
                m_PalmWaters[i].R1 = (ushort)((ColROW[index + 1] << 8) + ColROW[index]);
                index = (ushort)(index + 2);
            }
            return true;
        }

        /// <summary>
        /// Reads the firmware identifier through readFeatureReport and derives the controller type,
        /// version string, revision and protocol from firmwareId, passing type and protocol on to
        /// m_Flash. If the first read leaves firmwareId at 0 it reads once more. The wake-up prompt
        /// is shown before that second read only when the first read took more than 2000 clock
        /// units.
        /// </summary>
        public void readDeviceID()
        {
            string strLockword = null;
            var start_time = Module1.clock();
            readFeatureReport();
            // first read may fail if the device is in deep sleep : wake up here
            if (firmwareId == 0)
            {
                if ((Module1.clock() - start_time) > 2000)
                    MessageBox.Show("The cooltouch device could be sleeping. Click OK and wake it up in touching the touch panel. Thank you.", "CoolTouch GUI Message", MessageBoxButtons.OK, MessageBoxIcon.Information);
                readFeatureReport();
            }

            // Eight upper-case hex digits, so 0x23102205 becomes 23102205.
            strLockword = ((firmwareId)).ToString("X8");

            // A leading FFFF means type R; otherwise digit 4 gives T, S or U for 1, 2 or 3, and
            // any other digit gives X. In 23102205 digit 4 is 2, so the type is S.
            if (strLockword.Substring(0, 4).ToUpper() == "FFFF")
                ControllerType = "R";
            else if (strLockword.Substring(4, 1).ToUpper() == "1")
                ControllerType = "T";
            else if (strLockword.Substring(4, 1).ToUpper() == "2")
                ControllerType = "S";
            else if (strLockword.Substring(4, 1).ToUpper() == "3")
                ControllerType = "U";
            else
                ControllerType = "X";

            m_Flash.ControllerType = ControllerType;

            // The version string is d0.d1.d2d3, so 23102205 yields 2.3.10.
            FWVersion = strLockword[0] + "." 
                        + strLockword[1] + "." 
                        + strLockword[2] 
                        + strLockword[3];
            // The revision is the low 12 bits, 0x205 = 517 for 23102205.
            SVNRevision = (ushort)(firmwareId & 0xFFF); // !!!778

            // Type R goes straight to protocol 2 with image polling, without looking at the
            // algorithm byte.
            if (ControllerType == "R")
            {
                m_ProtocolVersion = 2;
                m_ImagePolling = true;
                m_Flash.ProtocolVersion = m_ProtocolVersion;
            }
            else
            {
                // The top byte of 23102205 is 0x23, which selects protocol 2 with image polling;
                // 0x22 or below selects protocol 1 without it.
                m_AlgoVersion = (byte)((firmwareId) >> 24);
                if ((m_AlgoVersion >= 0x23) && (ControllerType != "R")) // true no matter the controller
                { // Polling Bypass, improved retrieve image mechanism 
                // AND sampling flash allocation mechanism -> equivalent to "new protocol"
                    m_ProtocolVersion = 2;
                    m_ImagePolling = true;
                }
                else if ((ControllerType == "R") && (strLockword.Substring(4, 1))
                    .ToUpper() == "3") // E.g., for 3A.1.0.0, protol version is 2 though it should be 1 given algorithm.
                {
                    m_ProtocolVersion = 2;
                    m_ImagePolling = false;
                }
                else
                {
                    m_ProtocolVersion = 1;
                    m_ImagePolling = false;
                }
                // pass along protocol version to gui flash
                m_Flash.ProtocolVersion = m_ProtocolVersion;
            }
        }

        /// <summary>
        /// Creates the params link only once; later calls reuse the same object, including after
        /// closeRandomAccessParameters has stopped its thread and detached its device.
        /// </summary>
        public void openRandomAccessParameters()
        {
            // settings for setup configuration protocol
            if (m_HidParams == null){
                // The params link opens interface 0 as m_HidTouch does, but its worker thread
                // pauses 2 ms after each report.
                m_HidParams = new usbHidCommunication(0, 0x2, 0x8, 0x41, 0x2);
            }
        }

        /// <summary>
        /// Stops the params link's worker thread before detaching the device, and keeps the
        /// m_HidParams reference so ReleaseResources can still dispose it.
        /// </summary>
        public void closeRandomAccessParameters()
        {
            if (m_HidParams != null)
            {
                m_HidParams.AbordThread();
                m_HidParams.detachUsbDevice();
            }
        }

        /// <summary>
        /// Clears the parameter store only when it holds entries, and drops the random access table
        /// only when it has at least one entry.
        /// </summary>
        public void clearParameters()
        {
            if (!m_Parameters.isEmpty())
                m_Parameters.clear();
            if (m_RandomAccessParameters != null && m_RandomAccessParameters.Length > 0)
            {
                m_RandomAccessParameters = null;
            }
        }

        /// <summary>
        /// This and the next two methods pass straight through to the touch link; the custom and
        /// params links are not involved.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool getHidCapabilities()
        {
            return m_HidTouch.getHidCapabilities();
        }

        public void releaseHidCapabilities()
        {
            m_HidTouch.releaseHidCapabilities();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool parseLinkCollectionNode()
        {
            return m_HidTouch.parseLinkCollectionNode();
        }

        /// <summary>
        /// Builds a display string from firmwareId without changing ControllerType: a type letter
        /// from hex digit 4, the version as d0.d1.d2d3, then the decimal revision. 0x23102205 gives
        /// S2.3.10 (r517), and 0 gives an empty string. This method never produces R; an id
        /// starting with FFFF is labelled by its fifth digit.
        /// </summary>
        public string get_fwIdString()
        {
            string idString = "";
            string lockword = null;
            if (firmwareId == 0)
                return idString;
            lockword = ((firmwareId)).ToString("X8");

            if (lockword[4].CompareTo('1') == 0)
                idString = "T";
            else
            {
                if (lockword[4].CompareTo('2') == 0)
                    idString = "S";
                else
                {
                    if (lockword[4].CompareTo('3') == 0)
                        idString = "U";
                    else
                        idString = "X";
                }
            }
            idString = idString + lockword[0];
            idString = idString + "." + lockword[1];
            idString = idString + "." + lockword[2];
            idString = idString + lockword[3];

            var revision = firmwareId & 0xFFF;
            idString = idString + " " + "(" + "r" + revision.ToString() + ")";

            return idString;
        }

        /// <summary>
        /// Stops the custom link's reader; openThread restarts it through enableStreaming, the same
        /// call the protocol 1 debug open makes.
        /// </summary>
        public void closeThread()
        {
            if (m_HidCustom != null)
                m_HidCustom.AbordThread();
        }

        public void openThread()
        {
            if (m_HidCustom != null)
                m_HidCustom.enableStreaming();
        }

        /// <summary>
        /// Releases resources only when disposing is true, which is how the public Dispose calls
        /// it; a call with false does nothing.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if ((disposing))
            {
                ReleaseResources();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
