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
		public ushort ReportCount;
		public ushort Reserved2;
		public fixed uint Reserved[9];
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
		public ushort UsageMin;
		public ushort UsageMax;
		public ushort StringMin;
		public ushort StringMax;
		public ushort DesignatorMin;
		public ushort DesignatorMax;
		public ushort DataIndexMin;
		public ushort DataIndexMax;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public unsafe struct _SP_DEVICE_INTERFACE_DETAIL_DATA_W
	{
		public uint cbSize;
		public fixed char DevicePath[1];
	}

	public partial class usbHidCommunication
	{
		private unsafe void usbWorkerThread()
		{
			throw new NotImplementedException();
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool read_bytes(byte* p_Buffer, ushort p_Length)
		{
			throw new NotImplementedException();
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool hid_set_feature(byte[] p_Feature)
		{
			throw new NotImplementedException();
		}

		public ushort getFeatureByteLength()
		{
			throw new NotImplementedException();
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool getHidCapabilities()
		{
			throw new NotImplementedException();
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool parseLinkCollectionNode()
		{
			throw new NotImplementedException();
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool WakeUp_Device()
		{
			throw new NotImplementedException();
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool findDeviceBridge(ushort p_VID, ushort p_PID)
		{
			throw new NotImplementedException();
		}
	}
}
