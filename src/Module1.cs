using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Security;
using System.Threading;

internal partial class Module1
{
	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static Boolean ReleaseExitLock()
	{
		Boolean bl = false;
		// Monitor.Exit runs only when cch reports true. Otherwise nothing is released and the
		// method returns false.
		if (cch())
		{
			Monitor.Exit(ccf());
			bl = true;
		}
		return bl;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static Boolean InitializeExitLock()
	{
		cci();
		return cch();
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void RemoveExitLockReference()
	{
		// The helper ccg runs only when the count drops exactly to zero.
		bdf--;
		if (bdf == 0)
		{
			ccg();
		}
	}

	/// <summary>
	/// Registers func in an encoded-pointer table of 4-byte entries. Returns 0 on success and -1 if
	/// func is null, the lock is not obtained or memory runs out.
	/// </summary>
	[SecurityCritical]
	internal static unsafe int _atexit_helper(delegate*<void> func, uint* __pexit_list_size, delegate*<void>** __ponexitend_e, delegate*<void>** __ponexitbegin_e)
	{
		Boolean flag = true;
		delegate*<void> registered = null;
		if (func == null)
		{
			return -1;
		}
		// The table is only touched while the exit lock is held; the finally below releases it on
		// every path, including the out-of-memory catch.
		if (ccm() == flag)
		{
			try
			{
				try
				{
					delegate*<void>* begin = (delegate*<void>*)DecodePointer(*__ponexitbegin_e);
					delegate*<void>* end = (delegate*<void>*)DecodePointer(*__ponexitend_e);
					// This is a byte distance. Shifting it right by 2 turns it into an entry count
					// at 4 bytes per entry.
					int used = (int)((nint)end - (nint)begin);
					// True once every slot is used: capacity - 1 < used entries.
					if ((uint)(*__pexit_list_size - 1) < ((uint)used >> 2))
					{
						try
						{
							// Grows by the current byte size, capped at 2048 bytes, and by the
							// entry count, capped at 512 entries. With 32 entries: 128 + 128 = 256
							// bytes, and the capacity becomes 64.
							uint size = *__pexit_list_size * 4;
							uint grow = ((size < 2048u) ? size : 2048u);
							System.IntPtr block = Marshal.ReAllocHGlobal(new System.IntPtr(begin), new System.IntPtr((int)(size + grow)));
							end = (delegate*<void>*)((nint)block.ToPointer() + used);
							begin = (delegate*<void>*)block.ToPointer();
							uint count = *__pexit_list_size;
							uint extra = ((512u < count) ? 512u : count);
							*__pexit_list_size = count + extra;
						}
						catch (OutOfMemoryException)
						{
							// If the doubling fails, a much smaller reallocation is tried before
							// giving up.
							System.IntPtr block = Marshal.ReAllocHGlobal(new System.IntPtr(begin), new System.IntPtr((int)(*__pexit_list_size * 4 + 8)));
							// The old begin is subtracted so that end keeps its offset inside the
							// moved block.
							end = (delegate*<void>*)((nint)block.ToPointer() - (nint)begin + (nint)end);
							begin = (delegate*<void>*)block.ToPointer();
							*__pexit_list_size += 4;
						}
					}
					*end = func;
					end++;
					registered = func;
					*__ponexitbegin_e = (delegate*<void>*)EncodePointer(begin);
					*__ponexitend_e = (delegate*<void>*)EncodePointer(end);
				}
				catch (OutOfMemoryException)
				{
				}
			}
			finally
			{
				ReleaseExitLock();
			}
		}
		// Success is judged by whether the store was reached, not by the lock outcome.
		return ((registered == null) ? (-1) : 0);
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe int _initatexit_m()
	{
		// Starts with 128 bytes and 32 entries at 4 bytes each. begin and end both point to the
		// same empty table and are stored encoded.
		Boolean flag = true;
		int result = 0;
		if (InitializeExitLock() == flag)
		{
			System.IntPtr hGlobal = Marshal.AllocHGlobal(128);
			bdc = (delegate*<void>*)EncodePointer(hGlobal.ToPointer());
			bdd = bdc;
			bdb = 32u;
			result = 1;
		}
		return result;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe int _initatexit_app_domain()
	{
		// Unlike _initatexit_m, this returns 1 even when the lock is not obtained.
		Boolean flag = true;
		if (InitializeExitLock() == flag)
		{
			System.IntPtr hGlobal = Marshal.AllocHGlobal(128);
			__onexitbegin_app_domain = (delegate*<void>*)EncodePointer(hGlobal.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32u;
		}
		return 1;
	}

	[DebuggerStepThrough]
	internal static System.ModuleHandle GetThisModuleHandle()
	{
		return typeof(f.ThisModule).Module.ModuleHandle;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
	{
		System.RuntimeMethodHandle methodHandle;
		System.ModuleHandle moduleHandle = GetThisModuleHandle();
		// The pointer's value is used as a metadata token of this module, not as an address.
		methodHandle = moduleHandle.ResolveMethodHandle((int)(void*)methodToken);
		System.IntPtr functionPointer = methodHandle.GetFunctionPointer();
		return (delegate*<void*>)functionPointer.ToPointer();
	}
}
