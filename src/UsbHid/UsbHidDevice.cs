/*
 * Declares the Windows HID and SetupAPI structure layouts and the part of usbHidCommunication that
 * finds, opens, queries and reads one HID interface. attachUsbDevice calls findDevice to pick an
 * interface path, opens a write handle and a read handle on it, then loads the preparsed data and
 * report lengths. getHidCapabilities fills the capability arrays from that preparsed data, and
 * parseLinkCollectionNode walks those arrays, so the order is attach, then capabilities, then
 * parsing. usbWorkerThread sends any pending output report and reads input reports into
 * inputBuffer. read_bytes copies them out under the same lock, and feature reports go through the
 * write handle.
 */
using System;
using System.Runtime.InteropServices;

namespace UsbHid
{
	[StructLayout(LayoutKind.Sequential)]
	public struct _HIDP_LINK_COLLECTION_NODE
	{
		public ushort LinkUsage;
		public ushort LinkUsagePage;
		public ushort Parent;
		public ushort NumberOfChildren;
		public ushort NextSibling;
		public ushort FirstChild;
		/// <summary>
		/// The uint covers the header's 8-bit collection type together with the alias bit and
		/// reserved bits that follow it in the same 32-bit field.
		/// </summary>
		public uint CollectionType;
		public IntPtr UserContext;
	}

	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct _HIDP_BUTTON_CAPS
	{
		public ushort UsagePage;
		public byte ReportID;
		public byte IsAlias;
		public ushort BitField;
		public ushort LinkCollection;
		public ushort LinkUsage;
		public ushort LinkUsagePage;
		public byte IsRange;
		public byte IsStringRange;
		public byte IsDesignatorRange;
		public byte IsAbsolute;
		public fixed uint Reserved[10];
		/// <summary>
		/// In the native structure this block is a union. When IsRange is 0, UsageMin holds the
		/// single usage, StringMin the string index, and so on.
		/// </summary>
		public ushort UsageMin;
		public ushort UsageMax;
		public ushort StringMin;
		public ushort StringMax;
		public ushort DesignatorMin;
		public ushort DesignatorMax;
		public ushort DataIndexMin;
		public ushort DataIndexMax;
	}

	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct _HIDP_VALUE_CAPS
	{
		public ushort UsagePage;
		public byte ReportID;
		public byte IsAlias;
		public ushort BitField;
		public ushort LinkCollection;
		public ushort LinkUsage;
		public ushort LinkUsagePage;
		public byte IsRange;
		public byte IsStringRange;
		public byte IsDesignatorRange;
		public byte IsAbsolute;
		public byte HasNull;
		public byte Reserved;
		public ushort BitSize;
		public ushort ReportCount;
		public fixed ushort Reserved2[5];
		public uint UnitsExp;
		public uint Units;
		public int LogicalMin;
		public int LogicalMax;
		public int PhysicalMin;
		public int PhysicalMax;
		/// <summary>
		/// This is the same union as in the button capabilities. A single-usage entry keeps its
		/// usage here, which is why parseLinkCollectionNode can test UsageMin.
		/// </summary>
		public ushort UsageMin;
		public ushort UsageMax;
		public ushort StringMin;
		public ushort StringMax;
		public ushort DesignatorMin;
		public ushort DesignatorMax;
		public ushort DataIndexMin;
		public ushort DataIndexMax;
	}

	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct _HIDP_CAPS
	{
		public ushort Usage;
		public ushort UsagePage;
		public ushort InputReportByteLength;
		public ushort OutputReportByteLength;
		public ushort FeatureReportByteLength;
		public fixed ushort Reserved[17];
		public ushort NumberLinkCollectionNodes;
		public ushort NumberInputButtonCaps;
		public ushort NumberInputValueCaps;
		public ushort NumberInputDataIndices;
		public ushort NumberOutputButtonCaps;
		public ushort NumberOutputValueCaps;
		public ushort NumberOutputDataIndices;
		public ushort NumberFeatureButtonCaps;
		public ushort NumberFeatureValueCaps;
		public ushort NumberFeatureDataIndices;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct _HIDD_ATTRIBUTES
	{
		/// <summary>
		/// Size must be set to the structure size before HidD_GetAttributes, as attachUsbDevice
		/// does.
		/// </summary>
		public uint Size;
		public ushort VendorID;
		public ushort ProductID;
		public ushort VersionNumber;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct _SP_DEVICE_INTERFACE_DATA
	{
		/// <summary>
		/// cbSize must be set before SetupDiEnumDeviceInterfaces fills the structure, as findDevice
		/// does.
		/// </summary>
		public uint cbSize;
		public Guid InterfaceClassGuid;
		public uint Flags;
		public UIntPtr Reserved;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public unsafe struct _SP_DEVICE_INTERFACE_DETAIL_DATA_W
	{
		public uint cbSize;
		/// <summary>
		/// Only one char is declared, but findDevice allocates the full size the system reports, so
		/// the null-terminated path runs on past this field.
		/// </summary>
		public fixed char DevicePath[1];
	}

	/// <summary>
	/// Finding, opening and reading the device through the Windows HID, SetupAPI and kernel32
	/// functions.
	/// </summary>
	public partial class usbHidCommunication
	{
		/// <summary>
		/// These values select devices that are present and enumerate their interfaces rather than
		/// their devices.
		/// </summary>
		private const uint DIGCF_PRESENT = 0x02;
		private const uint DIGCF_DEVICEINTERFACE = 0x10;
		/// <summary>
		/// This combines GENERIC_READ and GENERIC_WRITE. The share mode 3 is read plus write, so
		/// other openers are not locked out.
		/// </summary>
		private const uint GENERIC_READ_WRITE = 0xC0000000;
		private const uint FILE_SHARE_READ_WRITE = 3;
		private const uint OPEN_EXISTING = 3;

		/// <summary>
		/// Opens the interface iInterface of the device with this VID and PID (0 takes any), and
		/// reads its capabilities. Returns whether the device is attached.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool attachUsbDevice(ushort p_VID, ushort p_PID)
		{
			_HIDD_ATTRIBUTES attributes;
			_HIDP_CAPS caps;
			m_VID = p_VID;
			m_PID = p_PID;
			// An interface number is only searched for when the device has more than one
			// interface; otherwise -1 accepts any. If already attached, this returns true at once,
			// and if no device is found it returns false.
			if (deviceAttached || !findDevice(p_VID, p_PID, nInterface > 1 ? iInterface : -1, true))
				return deviceAttached;
			deviceExisted = true;
			fixed (char* path = m_DevicePath)
			{
				// Both handles are synchronous on the same path, since no overlapped flag is
				// passed. The worker thread's blocking ReadFile therefore does not share a handle
				// with the feature calls on WriteHandle.
				WriteHandle = Module1.CreateFileW(path, GENERIC_READ_WRITE, FILE_SHARE_READ_WRITE, null, OPEN_EXISTING, 0, null);
				ReadHandle = Module1.CreateFileW(path, GENERIC_READ_WRITE, FILE_SHARE_READ_WRITE, null, OPEN_EXISTING, 0, null);
			}
			// deviceAttached is set before the checks below, so a failure goes through
			// detachUsbDevice with the handles already recorded.
			deviceAttached = true;
			attributes.Size = (uint)sizeof(_HIDD_ATTRIBUTES);
			// The pointer slot is allocated once. On a later attach, only the old preparsed data
			// it points to is freed before being replaced.
			if (_preparsedData == null)
				_preparsedData = (uint**)Module1.new_array((uint)sizeof(uint*));
			else
				Module1.HidD_FreePreparsedData(_preparsedData);
			// The checks short-circuit in order. A handle equal to -1 is INVALID_HANDLE_VALUE, and
			// caps are only read once preparsed data was obtained.
			if (ReadHandle == (void*)(-1) || WriteHandle == (void*)(-1) || Module1.HidD_GetAttributes(WriteHandle, &attributes) == 0
				|| Module1.HidD_GetPreparsedData(ReadHandle, _preparsedData) == 0 || Module1.HidP_GetCaps(*_preparsedData, &caps) != Hid.HIDP_STATUS_SUCCESS)
			{
				detachUsbDevice();
				return false;
			}
			m_Real_VID = attributes.VendorID;
			m_Real_PID = attributes.ProductID;
			// Feature report length from the caps; WakeUp_Device and callers size feature buffers
			// from it.
			m_FeatureByteLength = caps.FeatureReportByteLength;
			return true;
		}

		/// <summary>
		/// Whether a device with this VID and PID is on the bus; a zero id names none.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool findDeviceBridge(ushort p_VID, ushort p_PID)
		{
			// With p_Keep false, nothing from the search is stored, so an attached device's path
			// is left as it is.
			return p_VID != 0 && p_PID != 0 && findDevice(p_VID, p_PID, -1, false);
		}

		/// <summary>
		/// Looks through the HID interfaces on the bus for the VID, PID (0 takes any) and interface
		/// number (-1 takes any). With p_Keep the one found leaves its path in m_DevicePath, its
		/// interface in m_MI and its interface data in DetailedInterfaceDataStructure.
		/// </summary>
		private unsafe bool findDevice(ushort p_VID, ushort p_PID, int p_Interface, bool p_Keep)
		{
			Guid hidGuid;
			_SP_DEVICE_INTERFACE_DATA interfaceData;
			uint size = 0;
			bool found = false;
			Module1.HidD_GetHidGuid(&hidGuid);
			void* deviceInfoSet = Module1.SetupDiGetClassDevsW(&hidGuid, null, null, DIGCF_PRESENT | DIGCF_DEVICEINTERFACE);
			interfaceData.cbSize = (uint)sizeof(_SP_DEVICE_INTERFACE_DATA);
			for (uint index = 0; !found && Module1.SetupDiEnumDeviceInterfaces(deviceInfoSet, null, &hidGuid, index, &interfaceData) != 0; index++)
			{
				// The first call passes no buffer and only reports the required size, which the
				// next line allocates.
				Module1.SetupDiGetDeviceInterfaceDetailW(deviceInfoSet, &interfaceData, null, 0, &size, null);
				_SP_DEVICE_INTERFACE_DETAIL_DATA_W* detail = (_SP_DEVICE_INTERFACE_DETAIL_DATA_W*)Module1.malloc(size);
				detail->cbSize = (uint)sizeof(_SP_DEVICE_INTERFACE_DETAIL_DATA_W);
				string path = "";
				if (Module1.SetupDiGetDeviceInterfaceDetailW(deviceInfoSet, &interfaceData, detail, size, &size, null) != 0)
					path = new string(detail->DevicePath).ToLower();
				// The path is lower-cased and matched by substring with lower-case hex. For
				// example, VID 0x04D8 must appear as "vid_04d8" and interface 1 as "mi_01". A
				// failed detail read leaves an empty path, which matches only when all three are
				// wildcards.
				found = (p_VID == 0 || path.Contains("vid_" + p_VID.ToString("x4")))
					&& (p_PID == 0 || path.Contains("pid_" + p_PID.ToString("x4")))
					&& (p_Interface < 0 || path.Contains("mi_" + p_Interface.ToString("x2")));
				// Only the first match is kept, because the loop stops once found is true.
				// Ownership of its buffer moves to DetailedInterfaceDataStructure, and every other
				// buffer is freed here.
				if (found && p_Keep)
				{
					if (DetailedInterfaceDataStructure != null)
						Module1.free(DetailedInterfaceDataStructure);
					DetailedInterfaceDataStructure = detail;
					m_DevicePath = path;
					// m_MI is -1 when the search accepted any interface.
					m_MI = (short)p_Interface;
				}
				else
					Module1.free(detail);
			}
			Module1.SetupDiDestroyDeviceInfoList(deviceInfoSet);
			return found;
		}

		/// <summary>
		/// Reads the input reports while streaming: each one goes to inputBuffer, counts into
		/// m_bytesRead and raises EventNewData. A write handed in through workerThreadState goes
		/// out first. The thread ends when the device stops answering.
		/// </summary>
		private unsafe void usbWorkerThread()
		{
			byte[] report = new byte[inBufLen];
			uint count = 0;
			while (m_threadRunning)
			{
				// A pending write goes out before the next read. A write queued while ReadFile is
				// blocked waits until that read returns.
				if (workerThreadState != eWorkerThreadState.idle)
				{
					fixed (byte* output = outputBuffer)
						Module1.WriteFile(WriteHandle, output, (uint)outBufLen, &count, null);
					workerThreadState = eWorkerThreadState.idle;
				}
				int status;
				fixed (byte* input = report)
					status = Module1.ReadFile(ReadHandle, input, (uint)inBufLen, &count, null);
				// A failed read, such as after removal, clears m_threadRunning so other code can
				// see that the loop ended.
				if (status == 0)
				{
					m_threadRunning = false;
					break;
				}
				// The same lock is taken by read_bytes, so a reader never sees a half-copied
				// report. Only count bytes are copied, so the tail of inputBuffer keeps older data
				// after a short report.
				lock (inputBuffer)
				{
					Array.Copy(report, inputBuffer, (int)count);
					m_bytesRead += count;
				}
				// The event is raised outside the lock, so handlers may call read_bytes without
				// waiting on this thread.
				raise_EventNewData(this, EventArgs.Empty);
				if (threadPeriod > 0)
					Module1.Sleep(threadPeriod);
			}
		}

		/// <summary>
		/// Copies the last input report into p_Buffer if one came in since the last read.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool read_bytes(byte* p_Buffer, ushort p_Length)
		{
			lock (inputBuffer)
			{
				if (!isActive(true))
					return false;
				// At most inBufLen bytes are copied. p_Buffer must hold min(p_Length, inBufLen)
				// bytes.
				Marshal.Copy(inputBuffer, 0, new IntPtr(p_Buffer), Math.Min(p_Length, inBufLen));
			}
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool hid_set_feature(byte[] p_Feature)
		{
			if (!deviceAttached)
				return false;
			// The first byte of p_Feature is the report id, and the whole array length is sent as
			// the report length.
			fixed (byte* feature = p_Feature)
				return Module1.HidD_SetFeature(WriteHandle, feature, (uint)p_Feature.Length) != 0;
		}

		/// <summary>
		/// Reads the feature report whose id is in p_Feature[0] into p_Feature.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool hid_get_feature(byte[] p_Feature)
		{
			if (!deviceAttached)
				return false;
			fixed (byte* feature = p_Feature)
				return Module1.HidD_GetFeature(WriteHandle, feature, (uint)p_Feature.Length) != 0;
		}

		public ushort getFeatureByteLength()
		{
			return m_FeatureByteLength;
		}

		/// <summary>
		/// Reads the link collections and the input value and button capabilities of the device.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool getHidCapabilities()
		{
			_HIDP_CAPS caps;
			// The arrays are rebuilt on every call, and their sizes come from the current caps.
			releaseHidCapabilities();
			// deviceAttached is tested first so the preparsed data is not read before
			// attachUsbDevice has set it.
			if (!deviceAttached || Module1.HidP_GetCaps(*_preparsedData, &caps) != Hid.HIDP_STATUS_SUCCESS)
				return false;
			uint nodes = caps.NumberLinkCollectionNodes;
			ushort valueCaps = caps.NumberInputValueCaps;
			ushort buttonCaps = caps.NumberInputButtonCaps;
			linkColNodePtr = (_HIDP_LINK_COLLECTION_NODE*)Module1.new_array(nodes * (uint)sizeof(_HIDP_LINK_COLLECTION_NODE));
			valueCapsPtr = (_HIDP_VALUE_CAPS*)Module1.new_array(valueCaps * (uint)sizeof(_HIDP_VALUE_CAPS));
			buttonCapsPtr = (_HIDP_BUTTON_CAPS*)Module1.new_array(buttonCaps * (uint)sizeof(_HIDP_BUTTON_CAPS));
			// Each HidP call takes the array length in and gives back the number of entries
			// written. Those updated counts are what get stored below.
			if (Module1.HidP_GetLinkCollectionNodes(linkColNodePtr, &nodes, *_preparsedData) != Hid.HIDP_STATUS_SUCCESS
				|| Module1.HidP_GetValueCaps(Hid.HidP_Input, valueCapsPtr, &valueCaps, *_preparsedData) != Hid.HIDP_STATUS_SUCCESS
				|| Module1.HidP_GetButtonCaps(Hid.HidP_Input, buttonCapsPtr, &buttonCaps, *_preparsedData) != Hid.HIDP_STATUS_SUCCESS)
			{
				releaseHidCapabilities();
				return false;
			}
			NumberOfLinkColNodes = (int)nodes;
			NumberOfInputValueCaps = valueCaps;
			NumberOfInputButtonCaps = buttonCaps;
			return true;
		}

		/// <summary>
		/// Finds the touch screen collection and its finger collections: one finger collection per
		/// touch of a report, and the contact count's logical maximum as the most touches.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool parseLinkCollectionNode()
		{
			int node;
			int fingers = 0;
			TouchScreenNodeIndex = -1;
			for (node = 0; node < NumberOfLinkColNodes; node++)
			{
				// If several touch-screen collections exist, the last one's index is kept.
				if (linkColNodePtr[node].LinkUsagePage == (ushort)Hid.UsagePage.Digitizer && linkColNodePtr[node].LinkUsage == (ushort)Hid.DigitizerUsageID.TouchScreen)
					TouchScreenNodeIndex = node;
				else if (linkColNodePtr[node].LinkUsagePage == (ushort)Hid.UsagePage.Digitizer && linkColNodePtr[node].LinkUsage == (ushort)Hid.DigitizerUsageID.Finger)
					fingers++;
			}
			// Both a touch-screen collection and at least one finger collection are required;
			// otherwise nothing below changes.
			if (TouchScreenNodeIndex < 0 || fingers == 0)
				return false;
			if (fingerNodeIndex != null)
				Module1.delete_array(fingerNodeIndex);
			fingerNodeIndex = (int*)Module1.new_array((uint)(fingers * sizeof(int)));
			MaxTouchesPerReport = 0;
			// Finger node indices are stored in link-collection order, so MaxTouchesPerReport ends
			// equal to the finger count. For example, five finger collections give indices 0 to 4
			// and a value of 5.
			for (node = 0; node < NumberOfLinkColNodes; node++)
			{
				if (linkColNodePtr[node].LinkUsagePage == (ushort)Hid.UsagePage.Digitizer && linkColNodePtr[node].LinkUsage == (ushort)Hid.DigitizerUsageID.Finger)
					this[MaxTouchesPerReport++] = node;
			}
			for (int cap = 0; cap < NumberOfInputValueCaps; cap++)
			{
				// The last contact-count entry wins. If none exists, NumberOfMaxTouches keeps its
				// earlier value. A logical maximum of 10 gives 10 touches.
				if (valueCapsPtr[cap].UsagePage == (ushort)Hid.UsagePage.Digitizer && valueCapsPtr[cap].UsageMin == (ushort)Hid.DigitizerUsageID.ContactCount)
					NumberOfMaxTouches = valueCapsPtr[cap].LogicalMax;
			}
			return true;
		}

		/// <summary>
		/// Wakes a sleeping device by reading its command feature report. Returns whether it
		/// answered.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool WakeUp_Device()
		{
			// The buffer has at least one byte, so the report id can be written even before
			// attach, when the feature length is still 0.
			byte[] feature = new byte[Math.Max(m_FeatureByteLength, (ushort)1)];
			raise_EventStartWakingUp(this, EventArgs.Empty);
			feature[0] = 0xC2;
			bool awake = hid_get_feature(feature);
			// The stop event is raised whether or not the feature read succeeded.
			raise_EventStopWakingUp(this, EventArgs.Empty);
			return awake;
		}
	}
}
