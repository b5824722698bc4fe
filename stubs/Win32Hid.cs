// Stand-in for the Windows functions that the program's USB code (src/UsbHid) calls as Module1
// members: SetupAPI (the device interfaces on the bus), hid.dll (attributes, capabilities,
// feature reports) and kernel32 (CreateFile, ReadFile, CancelIo, CloseHandle ...). There is no
// Windows HID stack here; these reach the stand-in controller of stubs/TouchController.cs, whose
// two interfaces are the only HID interfaces on the bus. Handles are numbers; a handle opened
// before a soft reset of the device stays dead.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using stubs;
using UsbHid;

internal partial class Module1
{
    private class StubHandle
    {
        public int Interface;
        public int Generation;
        public int Cancels;
    }

    private static readonly Dictionary<long, StubHandle> s_Handles = new Dictionary<long, StubHandle>();
    private static long s_LastHandle = 0x100;
    private static readonly Guid s_HidGuid = new Guid("4D1E55B2-F16F-11CF-88CB-001111000030");

    private static unsafe void* NewHandle(int p_Interface)
    {
        lock (s_Handles)
        {
            s_Handles[++s_LastHandle] = new StubHandle { Interface = p_Interface, Generation = TouchController.Device.Generation };
            return (void*)s_LastHandle;
        }
    }

    /// <summary>
    /// The open handle, or null when it is closed or its device has gone since it was opened.
    /// </summary>
    private static unsafe StubHandle FindHandle(void* p_Handle)
    {
        StubHandle handle;
        lock (s_Handles)
        {
            if (!s_Handles.TryGetValue((long)p_Handle, out handle))
                return null;
        }
        return (TouchController.Device.Present && handle.Generation == TouchController.Device.Generation) ? handle : null;
    }

    private static string InterfacePath(int p_Interface)
    {
        TouchController device = TouchController.Device;
        return "\\\\?\\hid#vid_" + device.VID.ToString("x4") + "&pid_" + device.PID.ToString("x4") + "&mi_" + p_Interface.ToString("x2") + "#stub#{" + s_HidGuid + "}";
    }

    internal static unsafe void HidD_GetHidGuid(Guid* HidGuid)
    {
        *HidGuid = s_HidGuid;
    }

    /// <summary>
    /// A list of the HID interfaces present now: the device's two, or none while it is off the bus.
    /// </summary>
    internal static unsafe void* SetupDiGetClassDevsW(Guid* ClassGuid, char* Enumerator, void* hwndParent, uint Flags)
    {
        // ClassGuid, Enumerator and Flags are ignored in this stub, so any class asked for yields
        // the touch controller's interfaces, unlike SetupAPI, which filters by class and by the
        // flags.
        return NewHandle(TouchController.Device.Present ? 2 : 0);
    }

    internal static unsafe int SetupDiEnumDeviceInterfaces(void* DeviceInfoSet, void* DeviceInfoData, Guid* InterfaceClassGuid, uint MemberIndex, _SP_DEVICE_INTERFACE_DATA* DeviceInterfaceData)
    {
        StubHandle list = FindHandle(DeviceInfoSet);
        if (list == null || MemberIndex >= list.Interface)
            return 0;
        DeviceInterfaceData->InterfaceClassGuid = *InterfaceClassGuid;
        DeviceInterfaceData->Reserved = (UIntPtr)MemberIndex;
        return 1;
    }

    internal static unsafe int SetupDiGetDeviceInterfaceDetailW(void* DeviceInfoSet, _SP_DEVICE_INTERFACE_DATA* DeviceInterfaceData, _SP_DEVICE_INTERFACE_DETAIL_DATA_W* DeviceInterfaceDetailData, uint DeviceInterfaceDetailDataSize, uint* RequiredSize, void* DeviceInfoData)
    {
        string path = InterfacePath((int)DeviceInterfaceData->Reserved);
        *RequiredSize = (uint)(4 + 2 * (path.Length + 1));
        // The cbSize of the detail structure is not checked in this stub, and a short buffer only
        // returns 0 with no last error set, unlike SetupAPI, which also sets
        // ERROR_INSUFFICIENT_BUFFER.
        if (DeviceInterfaceDetailData == null || DeviceInterfaceDetailDataSize < *RequiredSize)
            return 0;
        char* target = DeviceInterfaceDetailData->DevicePath;
        foreach (char c in path)
            *target++ = c;
        *target = '\0';
        return 1;
    }

    internal static unsafe int SetupDiDestroyDeviceInfoList(void* DeviceInfoSet)
    {
        return CloseHandle(DeviceInfoSet);
    }

    internal static unsafe void* CreateFileW(char* lpFileName, uint dwDesiredAccess, uint dwShareMode, void* lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, void* hTemplateFile)
    {
        string path = new string(lpFileName);
        // Desired access, share mode, creation disposition and flags are all ignored in this stub,
        // so any path that matches opens, and an open does not conflict with other opens of the
        // same interface.
        for (int mi = 0; mi < 2; mi++)
        {
            if (TouchController.Device.Present && path == InterfacePath(mi))
                return NewHandle(mi);
        }
        return (void*)(-1);
    }

    /// <summary>
    /// Waits for the next input report; touch reports come on interface 0 only. Fails when the
    /// handle is closed, its I/O cancelled or the device gone.
    /// </summary>
    internal static unsafe int ReadFile(void* hFile, void* lpBuffer, uint nNumberOfBytesToRead, uint* lpNumberOfBytesRead, void* lpOverlapped)
    {
        StubHandle handle = FindHandle(hFile);
        byte[] report = new byte[TouchController.InputReportLength];
        int cancels = handle == null ? 0 : handle.Cancels;
        // lpOverlapped is ignored in this stub, so the call blocks until a report arrives or the
        // handle fails, unlike Windows, where an overlapped read returns at once with the I/O
        // pending.
        while (FindHandle(hFile) == handle && handle != null && handle.Cancels == cancels)
        {
            if (handle.Interface == 0 && TouchController.Device.ReadTouchReport(report))
            {
                *lpNumberOfBytesRead = Math.Min(nNumberOfBytesToRead, (uint)report.Length);
                Marshal.Copy(report, 0, new IntPtr(lpBuffer), (int)*lpNumberOfBytesRead);
                return 1;
            }
            Thread.Sleep(10);
        }
        return 0;
    }

    /// <summary>
    /// The device takes no output reports.
    /// </summary>
    internal static unsafe int WriteFile(void* hFile, void* lpBuffer, uint nNumberOfBytesToWrite, uint* lpNumberOfBytesWritten, void* lpOverlapped)
    {
        // Every write fails in this stub and lpNumberOfBytesWritten is left unset.
        return 0;
    }

    internal static unsafe int CancelIo(void* p_Handle)
    {
        StubHandle handle = FindHandle(p_Handle);
        if (handle == null)
            return 0;
        Interlocked.Increment(ref handle.Cancels);
        return 1;
    }

    internal static unsafe int CloseHandle(void* p_Handle)
    {
        lock (s_Handles)
            return s_Handles.Remove((long)p_Handle) ? 1 : 0;
    }

    /// <summary>
    /// A file handle is signalled when no I/O is pending: at once here.
    /// </summary>
    internal static unsafe uint WaitForSingleObject(void* p_Handle, uint p_Milliseconds)
    {
        return 0;
    }

    internal static unsafe byte HidD_GetAttributes(void* HidDeviceObject, _HIDD_ATTRIBUTES* Attributes)
    {
        if (FindHandle(HidDeviceObject) == null)
            return 0;
        Attributes->VendorID = TouchController.Device.VID;
        Attributes->ProductID = TouchController.Device.PID;
        Attributes->VersionNumber = (ushort)(TouchController.Device.FirmwareId >> 16);
        return 1;
    }

    /// <summary>
    /// The preparsed data is the interface number.
    /// </summary>
    internal static unsafe byte HidD_GetPreparsedData(void* HidDeviceObject, uint** PreparsedData)
    {
        StubHandle handle = FindHandle(HidDeviceObject);
        if (handle == null)
            return 0;
        *PreparsedData = (uint*)malloc(sizeof(uint));
        **PreparsedData = (uint)handle.Interface;
        return 1;
    }

    internal static unsafe byte HidD_FreePreparsedData(uint** p_PreparsedData)
    {
        free(*p_PreparsedData);
        *p_PreparsedData = null;
        return 1;
    }

    internal static unsafe int HidP_GetCaps(uint* PreparsedData, _HIDP_CAPS* Capabilities)
    {
        bool touch = *PreparsedData == 0;
        Capabilities->UsagePage = touch ? (ushort)Hid.UsagePage.Digitizer : (ushort)0xFF00;
        Capabilities->Usage = touch ? (ushort)Hid.DigitizerUsageID.TouchScreen : (ushort)1;
        Capabilities->InputReportByteLength = TouchController.InputReportLength;
        Capabilities->FeatureReportByteLength = touch ? (ushort)TouchController.FeatureReportLength : (ushort)0;
        Capabilities->NumberLinkCollectionNodes = touch ? (ushort)(1 + TouchController.TouchesPerReport) : (ushort)1;
        Capabilities->NumberInputValueCaps = touch ? (ushort)(2 * TouchController.TouchesPerReport + 1) : (ushort)0;
        Capabilities->NumberInputButtonCaps = touch ? (ushort)TouchController.TouchesPerReport : (ushort)0;
        return Hid.HIDP_STATUS_SUCCESS;
    }

    /// <summary>
    /// Interface 0: the touch screen collection, then one finger collection per touch of a
    /// report. Interface 1: one vendor collection.
    /// </summary>
    internal static unsafe int HidP_GetLinkCollectionNodes(_HIDP_LINK_COLLECTION_NODE* LinkCollectionNodes, uint* LinkCollectionNodesLength, uint* PreparsedData)
    {
        _HIDP_CAPS caps;
        HidP_GetCaps(PreparsedData, &caps);
        if (*LinkCollectionNodesLength < caps.NumberLinkCollectionNodes)
            return Hid.HIDP_STATUS_BUFFER_TOO_SMALL;
        *LinkCollectionNodesLength = caps.NumberLinkCollectionNodes;
        LinkCollectionNodes[0] = new _HIDP_LINK_COLLECTION_NODE { LinkUsagePage = caps.UsagePage, LinkUsage = caps.Usage, CollectionType = 1,
            NumberOfChildren = (ushort)(caps.NumberLinkCollectionNodes - 1), FirstChild = (ushort)(caps.NumberLinkCollectionNodes > 1 ? 1 : 0) };
        for (ushort node = 1; node < caps.NumberLinkCollectionNodes; node++)
            LinkCollectionNodes[node] = new _HIDP_LINK_COLLECTION_NODE { LinkUsagePage = (ushort)Hid.UsagePage.Digitizer, LinkUsage = (ushort)Hid.DigitizerUsageID.Finger,
                CollectionType = 2, NextSibling = (ushort)(node + 1 < caps.NumberLinkCollectionNodes ? node + 1 : 0) };
        return Hid.HIDP_STATUS_SUCCESS;
    }

    /// <summary>
    /// X and Y in each finger collection, and the contact count of the touch screen.
    /// </summary>
    internal static unsafe int HidP_GetValueCaps(int ReportType, _HIDP_VALUE_CAPS* ValueCaps, ushort* ValueCapsLength, uint* PreparsedData)
    {
        _HIDP_CAPS caps;
        HidP_GetCaps(PreparsedData, &caps);
        // ReportType is ignored in this stub, so input value caps come back for any report type,
        // unlike hid.dll, which gives the caps of the type asked for; HidP_GetButtonCaps does the
        // same.
        if (*ValueCapsLength < caps.NumberInputValueCaps)
            return Hid.HIDP_STATUS_BUFFER_TOO_SMALL;
        *ValueCapsLength = caps.NumberInputValueCaps;
        for (ushort finger = 1; finger <= caps.NumberInputButtonCaps; finger++)
        {
            ValueCaps[2 * finger - 2] = new _HIDP_VALUE_CAPS { UsagePage = (ushort)Hid.UsagePage.Desktop, UsageMin = (ushort)Hid.DesktopUsageID.X, LinkCollection = finger, ReportID = 1, BitSize = 16, LogicalMax = 32767 };
            ValueCaps[2 * finger - 1] = new _HIDP_VALUE_CAPS { UsagePage = (ushort)Hid.UsagePage.Desktop, UsageMin = (ushort)Hid.DesktopUsageID.Y, LinkCollection = finger, ReportID = 1, BitSize = 16, LogicalMax = 32767 };
        }
        if (caps.NumberInputValueCaps > 0)
            ValueCaps[caps.NumberInputValueCaps - 1] = new _HIDP_VALUE_CAPS { UsagePage = (ushort)Hid.UsagePage.Digitizer, UsageMin = (ushort)Hid.DigitizerUsageID.ContactCount, ReportID = 1, BitSize = 8, LogicalMax = TouchController.TouchesPerReport };
        return Hid.HIDP_STATUS_SUCCESS;
    }

    /// <summary>
    /// The tip switch of each finger collection.
    /// </summary>
    internal static unsafe int HidP_GetButtonCaps(int ReportType, _HIDP_BUTTON_CAPS* ButtonCaps, ushort* ButtonCapsLength, uint* PreparsedData)
    {
        _HIDP_CAPS caps;
        HidP_GetCaps(PreparsedData, &caps);
        if (*ButtonCapsLength < caps.NumberInputButtonCaps)
            return Hid.HIDP_STATUS_BUFFER_TOO_SMALL;
        *ButtonCapsLength = caps.NumberInputButtonCaps;
        for (ushort finger = 1; finger <= caps.NumberInputButtonCaps; finger++)
            ButtonCaps[finger - 1] = new _HIDP_BUTTON_CAPS { UsagePage = (ushort)Hid.UsagePage.Digitizer, UsageMin = (ushort)Hid.DigitizerUsageID.Tip, LinkCollection = finger, ReportID = 1 };
        return Hid.HIDP_STATUS_SUCCESS;
    }

    /// <summary>
    /// The command feature report of interface 0.
    /// </summary>
    internal static unsafe byte HidD_SetFeature(void* HidDeviceObject, void* ReportBuffer, uint ReportBufferLength)
    {
        StubHandle handle = FindHandle(HidDeviceObject);
        byte[] report = new byte[TouchController.FeatureReportLength];
        Marshal.Copy(new IntPtr(ReportBuffer), report, 0, (int)Math.Min(ReportBufferLength, (uint)report.Length));
        return (byte)(handle != null && handle.Interface == 0 && report[0] == 0xC2 && TouchController.Device.SetFeature(report) ? 1 : 0);
    }

    internal static unsafe byte HidD_GetFeature(void* HidDeviceObject, void* ReportBuffer, uint ReportBufferLength)
    {
        StubHandle handle = FindHandle(HidDeviceObject);
        // The caller's buffer is not read in this stub, so the report ID placed in its first byte
        // never reaches the device, which is handed a zeroed buffer instead, unlike hid.dll, which
        // uses that byte to select the report.
        byte[] report = new byte[ReportBufferLength];
        if (handle == null || handle.Interface != 0 || !TouchController.Device.GetFeature(report))
            return 0;
        Marshal.Copy(report, 0, new IntPtr(ReportBuffer), report.Length);
        return 1;
    }
}
