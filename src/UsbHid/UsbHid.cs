/*
 * Wraps one USB HID device connection. Hid holds the report-type and HID status numbers and the
 * usage IDs of the desktop and digitizer pages, and usbHidCommunication keeps the read and write
 * handles, the report buffers, the parsed capability arrays and a background worker thread. Each
 * constructor stores the interface and buffer sizes and calls initClass, which puts flags and
 * handles in the detached state. enableStreaming starts the worker only while the device is
 * attached and not broken. The detach methods close the handles, and Dispose runs
 * ReleaseResources, which stops the thread, detaches, frees the preparsed data and then the
 * capability arrays.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
namespace UsbHid
{
	/// <summary>
	/// The values are static int fields set in the static constructor, not constants, so they can't
	/// be used as case labels and can be reassigned at run time.
	/// </summary>
	public class Hid
	{
		public static int HidP_Input;

		public static int HidP_Output;

		public static int HidP_Feature;

		public static int HIDP_STATUS_SUCCESS;

		public static int HIDP_STATUS_NULL;

		public static int HIDP_STATUS_INVALID_PREPARSED_DATA;

		public static int HIDP_STATUS_INVALID_REPORT_TYPE;

		public static int HIDP_STATUS_INVALID_REPORT_LENGTH;

		public static int HIDP_STATUS_USAGE_NOT_FOUND;

		public static int HIDP_STATUS_VALUE_OUT_OF_RANGE;

		public static int HIDP_STATUS_BAD_LOG_PHY_VALUES;

		public static int HIDP_STATUS_BUFFER_TOO_SMALL;

		public static int HIDP_STATUS_INTERNAL_ERROR;

		public static int HIDP_STATUS_I8042_TRANS_UNKNOWN;

		public static int HIDP_STATUS_INCOMPATIBLE_REPORT_ID;

		public static int HIDP_STATUS_NOT_VALUE_ARRAY;

		public static int HIDP_STATUS_IS_VALUE_ARRAY;

		public static int HIDP_STATUS_DATA_INDEX_NOT_FOUND;

		public static int HIDP_STATUS_DATA_INDEX_OUT_OF_RANGE;

		public static int HIDP_STATUS_BUTTON_NOT_PRESSED;

		public static int HIDP_STATUS_REPORT_DOES_NOT_EXIST;

		public static int HIDP_STATUS_NOT_IMPLEMENTED;

		/// <summary>
		/// Runs once, before the first use of any Hid member; the status codes are kept as signed
		/// ints, so codes with the high bit set come out negative.
		/// </summary>
		static Hid()
		{
			HidP_Input = 0;
			HidP_Output = 1;
			HidP_Feature = 2;
			HIDP_STATUS_SUCCESS = 1114112;
			HIDP_STATUS_NULL = -2146369535;
			HIDP_STATUS_INVALID_PREPARSED_DATA = -1072627711;
			HIDP_STATUS_INVALID_REPORT_TYPE = -1072627710;
			HIDP_STATUS_INVALID_REPORT_LENGTH = -1072627709;
			HIDP_STATUS_USAGE_NOT_FOUND = -1072627708;
			HIDP_STATUS_VALUE_OUT_OF_RANGE = -1072627707;
			HIDP_STATUS_BAD_LOG_PHY_VALUES = -1072627706;
			HIDP_STATUS_BUFFER_TOO_SMALL = -1072627705;
			HIDP_STATUS_INTERNAL_ERROR = -1072627704;
			HIDP_STATUS_I8042_TRANS_UNKNOWN = -1072627703;
			HIDP_STATUS_INCOMPATIBLE_REPORT_ID = -1072627702;
			HIDP_STATUS_NOT_VALUE_ARRAY = -1072627701;
			HIDP_STATUS_IS_VALUE_ARRAY = -1072627700;
			HIDP_STATUS_DATA_INDEX_NOT_FOUND = -1072627699;
			HIDP_STATUS_DATA_INDEX_OUT_OF_RANGE = -1072627698;
			HIDP_STATUS_BUTTON_NOT_PRESSED = -1072627697;
			HIDP_STATUS_REPORT_DOES_NOT_EXIST = -1072627696;
			HIDP_STATUS_NOT_IMPLEMENTED = -1072627680;
		}

		/// <summary>
		/// Byte-sized usage IDs; within one enum each name has its own value, and the member order
		/// does not follow the numbers.
		/// </summary>
		public enum DesktopUsageID : byte
		{
			Y = 49,
			X = 48
		}

		public enum DigitizerUsageID : byte
		{
			ContactCount = 84,
			ContactID = 81,
			Height = 73,
			Width = 72,
			Confidence = 71,
			Eraser = 69,
			Tip = 66,
			Azimuth = 63,
			Invert = 60,
			InRange = 50,
			Pressure = 48,
			Finger = 34,
			Stylus = 32,
			ReportID = 5,
			TouchScreen = 4,
			TimeStamp = 86,
			Pen = 2
		}

		public enum UsagePage : byte
		{
			Digitizer = 13,
			Desktop = 1
		}
	}

	public partial class usbHidCommunication : IDisposable
	{
		/// <summary>
		/// The worker thread's current job; waitForTheWorkerThreadToBeIdle polls this until it
		/// reads idle.
		/// </summary>
		private enum eWorkerThreadState
		{
			write = 1,
			idle = 0,
			writeRead = 2
		}

		/// <summary>
		/// Released in ReleaseResources by HidD_FreePreparsedData and then delete, and set to null
		/// so a second release skips it.
		/// </summary>
		private unsafe uint** _preparsedData;

		private int numberOfLinkColNodes;

		private int numberOfInputValueCaps;

		private int numberOfInputButtonCaps;

		private int numberOfMaxTouches;

		private int maxTouchesPerReport;

		private int touchScreenNodeIndex;

		/// <summary>
		/// Unmanaged int array read and written through the FingerNodeIndex indexer; it stays null
		/// from initClass until assigned, and releaseHidCapabilities frees it with delete_array.
		/// </summary>
		private unsafe int* fingerNodeIndex;

		private string m_DevicePath;

		/// <summary>
		/// The three capability arrays are public unmanaged pointers; releaseHidCapabilities frees
		/// each with delete_array and sets it back to null.
		/// </summary>
		public unsafe _HIDP_VALUE_CAPS* valueCapsPtr;

		public unsafe _HIDP_BUTTON_CAPS* buttonCapsPtr;

		public unsafe _HIDP_LINK_COLLECTION_NODE* linkColNodePtr;

		private EventHandler newDataHandler;

		private EventHandler startWakingUpHandler;

		private EventHandler stopWakingUpHandler;

		private int nInterface;

		private int iInterface;

		/// <summary>
		/// Set to false by initClass; no other shown code changes it.
		/// </summary>
		private bool deviceExisted;

		private bool deviceAttached;

		/// <summary>
		/// Set only by detachBrokenUsbDevice; while set, enableStreaming starts no worker.
		/// detachUsbDevice and initClass clear it.
		/// </summary>
		private bool deviceAttachedButBroken;

		/// <summary>
		/// A value of -1 marks a closed handle; initClass and both detach methods store it.
		/// </summary>
		private unsafe void* WriteHandle;

		private unsafe void* ReadHandle;

		private int outBufLen;

		private int inBufLen;

		private byte[] outputBuffer;

		private byte[] inputBuffer;

		private Thread the_usbWorkerThread;

		private bool m_threadRunning;

		private uint threadPeriod;

		private eWorkerThreadState workerThreadState;

		/// <summary>
		/// isActive reports activity while this count is above zero; only the constructors and
		/// isActive(true) reset it.
		/// </summary>
		private uint m_bytesRead;

		private bool RidRunning;

		private uint m_Real_PID;

		private uint m_Real_VID;

		private ushort m_PID;

		private ushort m_VID;

		private short m_MI;

		private ushort m_FeatureByteLength;

		/// <summary>
		/// Freed with free by either detach method and set to null, so a second detach finds
		/// nothing left to free.
		/// </summary>
		private unsafe _SP_DEVICE_INTERFACE_DETAIL_DATA_W* DetailedInterfaceDataStructure;

		public unsafe uint** PreparsedData
		{
			get
			{
				return _preparsedData;
			}
			set
			{
				_preparsedData = value;
			}
		}

		public int NumberOfLinkColNodes
		{
			get
			{
				return numberOfLinkColNodes;
			}
			set
			{
				numberOfLinkColNodes = value;
			}
		}

		public int NumberOfInputValueCaps
		{
			get
			{
				return numberOfInputValueCaps;
			}
			set
			{
				numberOfInputValueCaps = value;
			}
		}

		public int NumberOfInputButtonCaps
		{
			get
			{
				return numberOfInputButtonCaps;
			}
			set
			{
				numberOfInputButtonCaps = value;
			}
		}

		public int NumberOfMaxTouches
		{
			get
			{
				return numberOfMaxTouches;
			}
			set
			{
				numberOfMaxTouches = value;
			}
		}

		public int MaxTouchesPerReport
		{
			get
			{
				return maxTouchesPerReport;
			}
			set
			{
				maxTouchesPerReport = value;
			}
		}

		public int TouchScreenNodeIndex
		{
			get
			{
				return touchScreenNodeIndex;
			}
			set
			{
				touchScreenNodeIndex = value;
			}
		}

		/// <summary>
		/// The pointer arithmetic has no range check: index must lie inside the array behind
		/// fingerNodeIndex, and the array must be allocated.
		/// </summary>
		[IndexerName("FingerNodeIndex")]
		public unsafe int this[int index]
		{
			get
			{
				return *(int*)(fingerNodeIndex + index);
			}
			set
			{
				*(int*)(fingerNodeIndex + index) = value;
			}
		}

		public string DevicePath
		{
			get
			{
				return m_DevicePath;
			}
			set
			{
				m_DevicePath = value;
			}
		}

		/// <summary>
		/// Synchronized add and remove lock the instance, so handlers subscribed from different
		/// threads are not lost while the delegate chain is rebuilt.
		/// </summary>
		public event EventHandler EventNewData
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				newDataHandler = (EventHandler)Delegate.Combine(newDataHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				newDataHandler = (EventHandler)Delegate.Remove(newDataHandler, value);
			}
		}

		[SpecialName]
		protected void raise_EventNewData(object value0, EventArgs value1)
		{
			// Copying the delegate first means a remove on another thread between the null test
			// and the call can't leave a null delegate to invoke.
			EventHandler eventNewData = newDataHandler;
			if (eventNewData != null)
			{
				eventNewData(value0, value1);
			}
		}

		public event EventHandler EventStartWakingUp
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				startWakingUpHandler = (EventHandler)Delegate.Combine(startWakingUpHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				startWakingUpHandler = (EventHandler)Delegate.Remove(startWakingUpHandler, value);
			}
		}

		[SpecialName]
		protected void raise_EventStartWakingUp(object value0, EventArgs value1)
		{
			EventHandler eventStartWakingUp = startWakingUpHandler;
			if (eventStartWakingUp != null)
			{
				eventStartWakingUp(value0, value1);
			}
		}

		public event EventHandler EventStopWakingUp
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				stopWakingUpHandler = (EventHandler)Delegate.Combine(stopWakingUpHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				stopWakingUpHandler = (EventHandler)Delegate.Remove(stopWakingUpHandler, value);
			}
		}

		[SpecialName]
		protected void raise_EventStopWakingUp(object value0, EventArgs value1)
		{
			EventHandler eventStopWakingUp = stopWakingUpHandler;
			if (eventStopWakingUp != null)
			{
				eventStopWakingUp(value0, value1);
			}
		}

		/// <summary>
		/// threadPeriod is stored as a uint, so a negative argument becomes a large period.
		/// </summary>
		public unsafe usbHidCommunication(int iInterface, int nInterface, int outBufLen, int inBufLen, int threadPeriod)
		{
			this.nInterface = nInterface;
			this.iInterface = iInterface;
			this.outBufLen = outBufLen;
			this.inBufLen = inBufLen;
			this.threadPeriod = (uint)threadPeriod;
			m_bytesRead = 0u;
			initClass();
		}

		public unsafe usbHidCommunication(int iInterface, int nInterface, int outBufLen, int inBufLen)
		{
			this.nInterface = nInterface;
			this.iInterface = iInterface;
			this.outBufLen = outBufLen;
			this.inBufLen = inBufLen;
			threadPeriod = 0u;
			m_bytesRead = 0u;
			initClass();
		}

		/// <summary>
		/// Defaults: one interface at index 0, 65-byte report buffers and a period of 0.
		/// </summary>
		public unsafe usbHidCommunication()
		{
			nInterface = 1;
			iInterface = 0;
			outBufLen = 65;
			inBufLen = 65;
			threadPeriod = 0u;
			m_bytesRead = 0u;
			initClass();
		}

		/// <summary>
		/// Allocates new buffers and nulls the capability pointers without freeing them, so it
		/// suits a fresh object, as each constructor uses it.
		/// </summary>
		public unsafe void initClass()
		{
			deviceExisted = false;
			deviceAttached = false;
			deviceAttachedButBroken = false;
			WriteHandle = (void*)(-1);
			ReadHandle = (void*)(-1);
			outputBuffer = new byte[outBufLen];
			inputBuffer = new byte[inBufLen];
			short index = 0;
			while (index < outBufLen)
			{
				outputBuffer[index] = 0;
				index++;
			}
			workerThreadState = eWorkerThreadState.idle;
			m_threadRunning = false;
			m_FeatureByteLength = 0;
			NumberOfMaxTouches = 0;
			MaxTouchesPerReport = 0;
			NumberOfLinkColNodes = 0;
			NumberOfInputValueCaps = 0;
			NumberOfInputButtonCaps = 0;
			TouchScreenNodeIndex = 0;
			linkColNodePtr = null;
			valueCapsPtr = null;
			buttonCapsPtr = null;
			fingerNodeIndex = null;
		}

		/// <summary>
		/// The thread is stopped before the handles close, so the worker is not using handles that
		/// detachUsbDevice closes; the preparsed data is freed before the capability arrays.
		/// </summary>
		private unsafe void ReleaseResources()
		{
			AbordThread();
			detachUsbDevice();
			if (_preparsedData != null)
			{
				Module1.HidD_FreePreparsedData(_preparsedData);
				Module1.delete(_preparsedData);
				_preparsedData = null;
			}
			releaseHidCapabilities();
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public Boolean handleDeviceChangeMessages(ref Message m, ushort vid, ushort pid)
		{
			// True only for message 537 with WParam 32768, 32771, 32772 or 24; vid and pid take no
			// part in the result.
			return m.Msg == 537 && (m.WParam.ToInt32() == 32768 || m.WParam.ToInt32() == 32771 || m.WParam.ToInt32() == 32772 || m.WParam.ToInt32() == 24);
		}

		/// <summary>
		/// the_usbWorkerThread is assigned only in enableStreaming, which starts a fresh one unless
		/// one already runs.
		/// </summary>
		public void startRxThread()
		{
			if (deviceAttached)
			{
				enableStreaming();
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public Boolean isActive()
		{
			return isActive(p_Reset: false);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public Boolean isActive([MarshalAs(UnmanagedType.U1)] Boolean p_Reset)
		{
			Boolean active;
			// m_bytesRead is a uint, so this test passes only at zero.
			if (m_bytesRead <= 0)
			{
				active = false;
			}
			else
			{
				// With p_Reset the count is cleared, so the next call reports false until more
				// bytes are counted.
				if (p_Reset)
				{
					m_bytesRead = 0u;
				}
				active = true;
			}
			return active;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public Boolean isDeviceExisted()
		{
			return deviceExisted;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public Boolean isDeviceAttached()
		{
			return deviceAttached;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public Boolean isDeviceBroken()
		{
			return deviceAttachedButBroken;
		}

		public void enableStreaming()
		{
			// m_threadRunning is set before Start, so a second call while the thread starts up
			// creates no second thread.
			if (!m_threadRunning && deviceAttached && !deviceAttachedButBroken)
			{
				m_threadRunning = true;
				the_usbWorkerThread = new Thread(usbWorkerThread);
				the_usbWorkerThread.Start();
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private Boolean waitForTheWorkerThreadToBeIdle()
		{
			// At most 600 waits of 5 ms, about 3 seconds; if the worker still isn't idle, the
			// device is detached as broken and false is returned.
			int waits = 0;
			while (workerThreadState != eWorkerThreadState.idle && waits < 600)
			{
				Module1.Sleep(5u);
				waits++;
			}
			if (workerThreadState != eWorkerThreadState.idle && waits >= 600)
			{
				detachBrokenUsbDevice();
				return false;
			}
			return true;
		}

		public void setInBufLen(int len)
		{
			inBufLen = len;
			// Array.Resize keeps the old bytes up to the new length and zero-fills any extra; a
			// length of 64 on a 65-byte buffer drops the last byte.
			Array.Resize(ref inputBuffer, len);
		}

		public void setOutBufLen(int len)
		{
			outBufLen = len;
			Array.Resize(ref outputBuffer, len);
		}

		public int getInBufLen()
		{
			return inBufLen;
		}

		public int getOutBufLen(int len)
		{
			return outBufLen;
		}

		public byte read_reportID()
		{
			// Byte 0 of a HID report buffer holds the report ID.
			return inputBuffer[0];
		}

		/// <summary>
		/// Quicker than detachUsbDevice: it does not wait for cancelled I/O. It keeps the feature
		/// length and sets the broken flag, which blocks enableStreaming.
		/// </summary>
		private unsafe void detachBrokenUsbDevice()
		{
			// Returns at once when nothing is attached, so the handles are closed only once per
			// attachment.
			if (!deviceAttached)
			{
				return;
			}
			deviceAttached = false;
			deviceAttachedButBroken = true;
			// Pending I/O is cancelled before the handles are closed.
			Module1.CancelIo(WriteHandle);
			Module1.CancelIo(ReadHandle);
			Module1.CloseHandle(WriteHandle);
			WriteHandle = (void*)(-1);
			Module1.CloseHandle(ReadHandle);
			ReadHandle = (void*)(-1);
			if (DetailedInterfaceDataStructure != null)
			{
				Module1.free(DetailedInterfaceDataStructure);
				DetailedInterfaceDataStructure = null;
			}
		}

		public unsafe void detachUsbDevice()
		{
			if (!deviceAttached)
			{
				return;
			}
			deviceAttached = false;
			// Clearing the broken flag lets enableStreaming start a worker again after the device
			// is reattached.
			deviceAttachedButBroken = false;
			m_FeatureByteLength = 0;
			Module1.CancelIo(WriteHandle);
			Module1.CancelIo(ReadHandle);
			// Waits up to 100 ms on each handle for the cancelled I/O before closing it.
			Module1.WaitForSingleObject(ReadHandle, 100u);
			Module1.WaitForSingleObject(WriteHandle, 100u);
			Module1.CloseHandle(WriteHandle);
			WriteHandle = (void*)(-1);
			Module1.CloseHandle(ReadHandle);
			ReadHandle = (void*)(-1);
			if (DetailedInterfaceDataStructure != null)
			{
				Module1.free(DetailedInterfaceDataStructure);
				DetailedInterfaceDataStructure = null;
			}
		}

		public void AbordThread()
		{
			if (m_threadRunning)
			{
				// The flag is cleared before Abort; Join then blocks until the worker has ended.
				m_threadRunning = false;
				the_usbWorkerThread.Abort();
				the_usbWorkerThread.Join();
			}
		}

		public uint ThreadPeriod
		{
			get
			{
				return threadPeriod;
			}
			set
			{
				threadPeriod = value;
			}
		}

		public bool threadRunning
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_threadRunning;
			}
		}

		public uint Real_VID
		{
			get
			{
				return m_Real_VID;
			}
		}

		public uint Real_PID
		{
			get
			{
				return m_Real_PID;
			}
		}

		public short MI
		{
			get
			{
				return m_MI;
			}
		}

		public unsafe void releaseHidCapabilities()
		{
			NumberOfMaxTouches = 0;
			MaxTouchesPerReport = 0;
			NumberOfLinkColNodes = 0;
			NumberOfInputValueCaps = 0;
			NumberOfInputButtonCaps = 0;
			TouchScreenNodeIndex = 0;
			// Each pointer is freed only when non-null and then nulled, so calling this twice, or
			// before any allocation, frees nothing twice.
			if (fingerNodeIndex != null)
			{
				Module1.delete_array(fingerNodeIndex);
				fingerNodeIndex = null;
			}
			if (linkColNodePtr != null)
			{
				Module1.delete_array(linkColNodePtr);
				linkColNodePtr = null;
			}
			if (valueCapsPtr != null)
			{
				Module1.delete_array(valueCapsPtr);
				valueCapsPtr = null;
			}
			if (buttonCapsPtr != null)
			{
				Module1.delete_array(buttonCapsPtr);
				buttonCapsPtr = null;
			}
		}

		/// <summary>
		/// Only the flag is cleared: the handles stay open, and detachUsbDevice then returns early
		/// without closing them.
		/// </summary>
		public void clrDeviceAttached()
		{
			deviceAttached = false;
		}

		/// <summary>
		/// Resources are released only on the disposing path. No finalizer is declared, so unmanaged
		/// memory is freed only through Dispose.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing)
		{
			if (disposing)
			{
				ReleaseResources();
			}
		}

		/// <summary>
		/// Calls Dispose(true) to release everything now; SuppressFinalize keeps the collector from
		/// finalizing this object.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
