using System;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Security;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

/// <summary>
/// The C runtime and system routines the sources call, and the program-wide flags.
/// </summary>
internal partial class Module1
{
	/// <summary>
	/// Set when the editor closes, so that the main window reloads the program.
	/// </summary>
	public static bool g_UpdateConfig;

	/// <summary>
	/// Set while a batch file runs the program.
	/// </summary>
	public static bool g_RunBatchFile;

	internal static void ConsoleShow(string p_Text)
	{
		Console.WriteLine(p_Text);
	}

	internal static void Sleep(uint p_Milliseconds)
	{
		Thread.Sleep((int)p_Milliseconds);
	}

	/// <summary>
	/// Milliseconds on a running clock, as clock() and GetTickCount give them.
	/// </summary>
	internal static int clock()
	{
		return Environment.TickCount;
	}

	internal static uint GetTickCount()
	{
		return (uint)Environment.TickCount;
	}

	/// <summary>
	/// time(NULL): seconds since 1970. The argument is the null pointer the callers pass.
	/// </summary>
	internal static long time(int p_Null)
	{
		return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}

	internal static unsafe void* malloc(uint p_Size)
	{
		return Marshal.AllocHGlobal((int)p_Size).ToPointer();
	}

	internal static unsafe void free(void* p_Block)
	{
		Marshal.FreeHGlobal(new IntPtr(p_Block));
	}

	/// <summary>
	/// new byte[p_Size]; delete_array releases it.
	/// </summary>
	internal static unsafe void* new_array(uint p_Size)
	{
		return malloc(p_Size);
	}

	internal static unsafe void delete_array(void* p_Block)
	{
		free(p_Block);
	}

	internal static unsafe void delete(void* p_Block)
	{
		free(p_Block);
	}

	internal static int abs(int p_Value)
	{
		return Math.Abs(p_Value);
	}

	internal static double pow(double p_Base, double p_Exponent)
	{
		return Math.Pow(p_Base, p_Exponent);
	}

	internal static double sqrt(double p_Value)
	{
		return Math.Sqrt(p_Value);
	}

	/// <summary>
	/// The folder of the program, without a separator at the end.
	/// </summary>
	internal static string GetCurrentPath()
	{
		return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
	}

	internal static string AppendCurrentPath(string p_FileName)
	{
		return Path.Combine(GetCurrentPath(), p_FileName);
	}

	/// <summary>
	/// Reads hex digits, after an optional "0x", up to the first other character, as strtoul
	/// does: "0x1A" and "1Az" give 26, and text without digits gives 0.
	/// </summary>
	internal static uint HexStr0x2Int(string p_Text)
	{
		uint value = 0;
		int i = 0;
		string text = p_Text.Trim();
		if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
			i = 2;
		for (; i < text.Length && Uri.IsHexDigit(text[i]); i++)
			value = (value << 4) + (uint)Convert.ToInt32(text[i].ToString(), 16);
		return value;
	}

	internal static bool IsDouble(string p_Text)
	{
		double value;
		return double.TryParse(p_Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value);
	}

	internal static bool IsDigital(string p_Text)
	{
		int value;
		return int.TryParse(p_Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value);
	}

	/// <summary>
	/// SM_CXSCREEN (0) and SM_CYSCREEN (1): the size of the primary screen.
	/// </summary>
	internal static int GetSystemMetrics(int p_Index)
	{
		if (p_Index == 0)
			return Screen.PrimaryScreen.Bounds.Width;
		if (p_Index == 1)
			return Screen.PrimaryScreen.Bounds.Height;
		return 0;
	}

	/// <summary>
	/// Program files are kept as saveProgram writes them; the readable copy that Preset opens
	/// is a copy of the file. Returns false, and makes no copy, when the file can't be read as
	/// a program file: when it is missing or unreadable, is no XML, or its root is not the
	/// TestProgram element that saveProgram writes.
	/// </summary>
	internal static bool Decrypt_file(string p_FileName)
	{
		XmlDocument document = new XmlDocument();
		try
		{
			document.Load(p_FileName);
			if (document.DocumentElement.Name != "TestProgram")
				return false;
			File.Copy(p_FileName, Dec_fileName(p_FileName), true);
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}

	internal static string Dec_fileName(string p_FileName)
	{
		return p_FileName + ".dec";
	}
}
