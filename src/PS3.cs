using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.Win32;

/// <summary>
/// Static front end that sends every call to whichever interface CurrentAPI names. The number
/// getters and setters default to big-endian unless told otherwise. A read that the chosen library
/// fails still returns a buffer of zeros, so use CheckMemory when the status matters.
/// </summary>
internal static class PS3
{
	[DllImport("kernel32.dll", EntryPoint = "LoadLibrary")]
	private static extern IntPtr LoadLibrary(string dllName);

	[DllImport("kernel32.dll", EntryPoint = "GetProcAddress")]
	private static extern IntPtr GetProcAddress(IntPtr hModule, string procName);

	/// <summary>
	/// Initialize only ORs flags in and never clears them, so calling it again can add an interface
	/// but never remove one.
	/// </summary>
	private static API _AvailableAPIs;

	/// <summary>
	/// The caller must set this to exactly one interface before connecting. With NONE, or with both
	/// flags combined, no switch case matches and every call returns false or null.
	/// </summary>
	public static API CurrentAPI;

	public static API AvailableAPIs
	{
		get { return _AvailableAPIs; }
	}

	// Initialize PS3 API
	public static bool Initialize()
	{
		// Initialize TMAPI
		if (TMAPI.Initialize()) _AvailableAPIs |= API.TMAPI;

		// Initialize CCAPI
		if (CCAPI.Initialize()) _AvailableAPIs |= API.CCAPI;

		// Return status
		return (_AvailableAPIs != API.NONE);
	}

	// Check for valid ip address
	public static bool IsValidIP(string ipaddress)
	{
		// Validate ipaddress
		if (ipaddress != null)
		{
			return (Regex.IsMatch(ipaddress, @"^((25[0-5]|2[0-4][0-9]|[01]?[0-9]?[0-9])\.){3}(25[0-5]|2[0-4][0-9]|[01]?[0-9]?[0-9])$"));
		}
		else return false;
	}

	// Connect to a PS3
	public static bool Connect(string ConnectIP)
	{
		// Connect to a PS3
		switch (CurrentAPI)
		{
			// TMAPI
			case API.TMAPI:

				// Validate if TMAPI is initialized
				if (TMAPI.hModule != IntPtr.Zero)

					// Connect to a PS3 using TMAPI
					return TMAPI.Connect();

			// Reached only when the module is not loaded, and it falls through to the failed
			// return. The same holds for each break after a return in the switches below.
			break;

			// CCAPI
			case API.CCAPI:

				// Validate if CCAPI is initialized
				if (CCAPI.hModule != IntPtr.Zero && IsValidIP(ConnectIP))

					// Connect to a PS3 using CCAPI
					return CCAPI.Connect(ConnectIP);

			// A malformed address also lands here, so CCAPI is never called with it.
			break;
		}

		// Return a failed state
		return false;
	}

	// Attach to a PS3 process
	public static bool Attach()
	{
		// Attach to a PS3 process using the selected API
		switch (CurrentAPI)
		{
			// TMAPI
			case API.TMAPI:

				// Validate if TMAPI is initialized
				if (TMAPI.hModule != IntPtr.Zero)

					// Attach to a PS3 process
					return TMAPI.Attach();

			break;

			// CCAPI
			case API.CCAPI:

				// Validate if CCAPI is initialized
				if (CCAPI.hModule != IntPtr.Zero)

					// Attach to a PS3 process
					return CCAPI.Attach();

			break;
		}

		// Return a failed state
		return false;
	}

	// Disconnect from a PS3
	public static bool Disconnect()
	{
		// Disconnect from a PS3
		switch (CurrentAPI)
		{
			// TMAPI
			case API.TMAPI:

				// Validate if TMAPI is initialized
				if (TMAPI.hModule != IntPtr.Zero)

					// Disconnect from a PS3
					return TMAPI.Disconnect();

			break;

			// CCAPI
			case API.CCAPI:

				// Validate if CCAPI is initialized
				if (CCAPI.hModule != IntPtr.Zero)

					// Disconnect from a PS3
					return CCAPI.Disconnect();

			break;
		}

		// Return a failed state
		return false;
	}

	// Set memory
	public static bool SetMemory(uint address, byte[] buffer)
	{
		// Set memory using the selected API
		switch (CurrentAPI)
		{
			// TMAPI
			case API.TMAPI:

				// Validate if TMAPI is initialized
				if (TMAPI.hModule != IntPtr.Zero)

					// Set memory using TMAPI
					return TMAPI.SetMemory(address, buffer);

			break;

			// CCAPI
			case API.CCAPI:

				// Validate if CCAPI is initialized
				if (CCAPI.hModule != IntPtr.Zero)

					// Set memory using CCAPI
					return CCAPI.SetMemory(address, buffer);

			break;
		}

		// Return a failed state
		return false;
	}

	// Get memory
	public static byte[] GetMemory(uint address, int length)
	{
		// Get memory using the selected API
		switch (CurrentAPI)
		{
			// TMAPI
			case API.TMAPI:

				// Validate if TMAPI is initialized
				if (TMAPI.hModule != IntPtr.Zero)

					// Get memory using TMAPI
					return TMAPI.GetMemory(address, length);

			break;

			// CCAPI
			case API.CCAPI:

				// Validate if CCAPI is initialized
				if (CCAPI.hModule != IntPtr.Zero)

					// Get memory using CCAPI
					return CCAPI.GetMemory(address, length);

			break;
		}

		// Return a failed state
		return null;
	}

	// Check memory
	public static bool CheckMemory(uint address, int length)
	{
		// Check memory using the selected API
		switch (CurrentAPI)
		{
			// TMAPI
			case API.TMAPI:

				// Validate if TMAPI is initialized
				if (TMAPI.hModule != IntPtr.Zero)

					// Check memory using TMAPI
					return TMAPI.CheckMemory(address, length);

			break;

			// CCAPI
			case API.CCAPI:

				// Validate if CCAPI is initialized
				if (CCAPI.hModule != IntPtr.Zero)

					// Check memory using CCAPI
					return CCAPI.CheckMemory(address, length);

			break;
		}

		// Return a failed state
		return false;
	}


	/// <summary>
	/// True only when the selected interface reports success for a one-byte read at 0x10000.
	/// </summary>
	public static bool IsAttached()
	{
		return CheckMemory(0x10000, 0x1);
	}

	// Set an ASCII string
	public static bool SetString(uint address, string value)
	{
		// Get string bytes
		byte[] buffer = Encoder.GetBytes(value);

		// Write our string to our address
		if (SetMemory(address, buffer))
		{
			// Return success
			return true;
		}
		else return false;
	}

	// Get an ASCII string
	public static string GetString(uint address, int length)
	{
		// Get our byte array
		string buffer = Encoder.GetString(GetMemory(address, length));

		// Validate it to make sure a vague null byte isnt in our string
		if (!buffer.Contains("\0")) return buffer;
		else return buffer.Remove(buffer.IndexOf("\0"));
	}
	/// <summary>
	/// Reads 80-byte chunks at address, address + 80, address + 160 and so on until a zero byte
	/// appears. For example, a 100-character string needs two reads, 160 bytes in all, and is then
	/// cut at index 100.
	/// </summary>
	public static string GetString(uint address)
	{
		// Length
		int Length = 0; int ReadIncrement = 80;
		string buffer = "";

		while (!buffer.Contains("\0"))
		{
			buffer += Encoder.GetString(GetMemory((uint)(address + (ReadIncrement * Length)), ReadIncrement)); Length++;
		}
		// Drops the first zero byte and everything read after it in the last chunk.
		return buffer.Remove(buffer.IndexOf("\0"));
	}
	#region "Type Conversions"

	#region Single Values

	// Get a boolean
	public static bool GetBool(uint address)
	{
		// Any nonzero byte counts as true. GetMemory returns null when no interface is selected or
		// loaded, and indexing it then throws.
		return (GetMemory(address, 1)[0]) != 0 ? true : false;
	}

	/// <summary>
	/// Uses one byte per element, so length is both the element count and the byte count.
	/// </summary>
	public static bool[] GetBool(uint address, int length)
	{
		bool[] retVal = new bool[length];
		byte[] resultVal = GetMemory(address, length);
		for (int i = 0; i < retVal.Length; i++) retVal[i] = (resultVal[i]) != 0 ? true : false;
		return retVal;
	}



	// Set a boolean
	public static bool SetBool(uint address, bool value)
	{
		// Write our memory and return the result
		return SetMemory(address, new byte[] { (byte)(value ? 1 : 0) });
	}

	/// <summary>
	/// Writes 1 or 0 per element in a single SetMemory call of value.Length bytes.
	/// </summary>
	public static bool SetBool(uint address, bool[] value)
	{
		byte[] buffer = new byte[value.Length];
		for (int i = 0; i < value.Length; i++) buffer[i] = (byte)(value[i] ? 1 : 0);
		return SetMemory(address, buffer);
	}

	// Get a byte 8
	public static byte GetByte(uint address)
	{
		// Return our converted byte
		return GetMemory(address, 1)[0];
	}

	public static bool SetByte(uint address, byte value)
	{
		// Write our memory and return the result
		return SetMemory(address, new byte[] { value });
	}

	// Get a int 16
	public static Int16 GetInt16(uint address, bool IsBigEndian = true)
	{
		// Return our converted Int16
		return Binary.GetInt16(GetMemory(address, 0x2), 0, IsBigEndian);
	}

	// Get a int 32
	public static Int32 GetInt32(uint address, bool IsBigEndian = true)
	{
		// Return our converted Int32
		return Binary.GetInt32(GetMemory(address, 0x4), 0, IsBigEndian);
	}

	// Get a int 64
	public static Int64 GetInt64(uint address, bool IsBigEndian = true)
	{
		// Return our converted Int64
		return Binary.GetInt64(GetMemory(address, 0x8), 0, IsBigEndian);
	}

	// Get a unsigned int 16
	public static UInt16 GetUInt16(uint address, bool IsBigEndian = true)
	{
		// Return our converted UInt16
		return Binary.GetUInt16(GetMemory(address, 0x2), 0, IsBigEndian);
	}

	// Get a unsigned int 32
	public static UInt32 GetUInt32(uint address, bool IsBigEndian = true)
	{
		// Return our converted UInt32
		return Binary.GetUInt32(GetMemory(address, 0x4), 0, IsBigEndian);
	}

	// Get a unsigned int 64
	public static UInt64 GetUInt64(uint address, bool IsBigEndian = true)
	{
		// Return our converted UInt64
		return Binary.GetUInt64(GetMemory(address, 0x8), 0, IsBigEndian);
	}

	// Get a float
	public static Single GetFloat(uint address, bool IsBigEndian = true)
	{
		// Return our converted Single
		return Binary.GetFloat(GetMemory(address, 0x4), 0, IsBigEndian);
	}

	// Get a double
	public static Double GetDouble(uint address, bool IsBigEndian = true)
	{
		// Return our converted Double
		return Binary.GetDouble(GetMemory(address, 0x8), 0, IsBigEndian);
	}
	#endregion

	#region Arrays

	// Get an int 16 array
	public static Int16[] GetInt16(uint address, int length, bool IsBigEndian = true)
	{
		// Create our return variable
		Int16[] retVal = new Int16[length];

		// Find our result
		byte[] resultVal = GetMemory(address, length * 0x2);

		// Build our return array
		for (int i = 0; i < retVal.Length; i++) retVal[i] = Binary.GetInt16(resultVal, i * 0x2, IsBigEndian);

		// Return our array
		return retVal;
	}

	// Get an int 32 array
	public static Int32[] GetInt32(uint address, int length, bool IsBigEndian = true)
	{
		// Create our return variable
		Int32[] retVal = new Int32[length];

		// Find our result
		byte[] resultVal = GetMemory(address, length * 0x4);

		// Build our return array
		for (int i = 0; i < retVal.Length; i++) retVal[i] = Binary.GetInt32(resultVal, i * 0x4, IsBigEndian);

		// Return our array
		return retVal;
	}

	// Get an int 64 array
	public static Int64[] GetInt64(uint address, int length, bool IsBigEndian = true)
	{
		// Create our return variable
		Int64[] retVal = new Int64[length];

		// Find our result
		byte[] resultVal = GetMemory(address, length * 0x8);

		// Build our return array
		for (int i = 0; i < retVal.Length; i++) retVal[i] = Binary.GetInt64(resultVal, i * 0x8, IsBigEndian);

		// Return our array
		return retVal;
	}

	// Get an unsigned int 16 array
	public static UInt16[] GetUInt16(uint address, int length, bool IsBigEndian = true)
	{
		// Create our return variable
		UInt16[] retVal = new UInt16[length];

		// Find our result
		byte[] resultVal = GetMemory(address, length * 0x2);

		// Build our return array
		for (int i = 0; i < retVal.Length; i++) retVal[i] = Binary.GetUInt16(resultVal, i * 0x2, IsBigEndian);

		// Return our array
		return retVal;
	}

	// Get an unsigned int 32 array
	public static UInt32[] GetUInt32(uint address, int length, bool IsBigEndian = true)
	{
		// Create our return variable
		UInt32[] retVal = new UInt32[length];

		// Find our result
		byte[] resultVal = GetMemory(address, length * 0x4);

		// Build our return array
		for (int i = 0; i < retVal.Length; i++) retVal[i] = Binary.GetUInt32(resultVal, i * 0x4, IsBigEndian);

		// Return our array
		return retVal;
	}

	// Get an unsigned int 64 array
	public static UInt64[] GetUInt64(uint address, int length, bool IsBigEndian = true)
	{
		// Create our return variable
		UInt64[] retVal = new UInt64[length];

		// Find our result
		byte[] resultVal = GetMemory(address, length * 0x8);

		// Build our return array
		for (int i = 0; i < retVal.Length; i++) retVal[i] = Binary.GetUInt64(resultVal, i * 0x8, IsBigEndian);

		// Return our array
		return retVal;
	}

	// Get a single array
	public static Single[] GetFloat(uint address, int length, bool IsBigEndian = true)
	{
		// Create our return variable
		Single[] retVal = new Single[length];

		// Find our result
		byte[] resultVal = GetMemory(address, length * 0x4);

		// Build our return array
		for (int i = 0; i < retVal.Length; i++) retVal[i] = Binary.GetFloat(resultVal, i * 0x4, IsBigEndian);

		// Return our array
		return retVal;
	}

	// Get a double array
	public static Double[] GetDouble(uint address, int length, bool IsBigEndian = true)
	{
		// Create our return variable
		Double[] retVal = new Double[length];

		// Find our result
		byte[] resultVal = GetMemory(address, length * 0x8);

		// Build our return array
		for (int i = 0; i < retVal.Length; i++) retVal[i] = Binary.GetDouble(resultVal, i * 0x8, IsBigEndian);

		// Return our array
		return retVal;
	}
	#endregion
	#endregion

	#region "Type Conversion Setting"
	#region Single Values

	// Set a int 16
	public static bool SetInt16(uint address, Int16 value, bool IsBigEndian = true)
	{
		// Write our memory and return the result
		return SetMemory(address, Binary.SetInt16(new byte[0x2], value, 0, IsBigEndian));
	}

	// Set a int 32
	public static bool SetInt32(uint address, Int32 value, bool IsBigEndian = true)
	{
		// Write our memory and return the result
		return SetMemory(address, Binary.SetInt32(new byte[0x4], value, 0, IsBigEndian));
	}

	// Set a int 64
	public static bool SetInt64(uint address, Int64 value, bool IsBigEndian = true)
	{
		// Write our memory and return the result
		return SetMemory(address, Binary.SetInt64(new byte[0x8], value, 0, IsBigEndian));
	}

	// Set a unsigned int 16
	public static bool SetUInt16(uint address, UInt16 value, bool IsBigEndian = true)
	{
		// Write our memory and return the result
		return SetMemory(address, Binary.SetUInt16(new byte[0x2], value, 0, IsBigEndian));
	}

	// Set a unsigned int 32
	public static bool SetUInt32(uint address, UInt32 value, bool IsBigEndian = true)
	{
		// Write our memory and return the result
		return SetMemory(address, Binary.SetUInt32(new byte[0x4], value, 0, IsBigEndian));
	}

	// Set a unsigned int 64
	public static bool SetUInt64(uint address, UInt64 value, bool IsBigEndian = true)
	{
		// Write our memory and return the result
		return SetMemory(address, Binary.SetUInt64(new byte[0x8], value, 0, IsBigEndian));
	}

	// Set a float
	public static bool SetFloat(uint address, Single value, bool IsBigEndian = true)
	{
		// Write our memory and return the result
		return SetMemory(address, Binary.SetFloat(new byte[0x4], value, 0, IsBigEndian));
	}

	// Set a double
	public static bool SetDouble(uint address, Double value, bool IsBigEndian = true)
	{
		// Write our memory and return the result
		return SetMemory(address, Binary.SetDouble(new byte[0x8], value, 0, IsBigEndian));
	}
	#endregion

	#region Arrays

	// Set an int 16 array
	public static bool SetInt16(uint address, Int16[] value, bool IsBigEndian = true)
	{
		// Create our return variable
		byte[] buffer = new byte[value.Length * 0x2];

		// Build our return array
		for (int i = 0; i < value.Length; i++) Binary.SetInt16(buffer, value[i], i * 0x2, IsBigEndian);

		// Write our memory and return the result
		return SetMemory(address, buffer);
	}

	// Set an int 32 array
	public static bool SetInt32(uint address, Int32[] value, bool IsBigEndian = true)
	{
		// Create our return variable
		byte[] buffer = new byte[value.Length * 0x4];

		// Build our return array
		for (int i = 0; i < value.Length; i++) Binary.SetInt32(buffer, value[i], i * 0x4, IsBigEndian);

		// Write our memory and return the result
		return SetMemory(address, buffer);
	}

	// Set an int 64 array
	public static bool SetInt64(uint address, Int64[] value, bool IsBigEndian = true)
	{
		// Create our return variable
		byte[] buffer = new byte[value.Length * 0x8];

		// Build our return array
		for (int i = 0; i < value.Length; i++) Binary.SetInt64(buffer, value[i], i * 0x8, IsBigEndian);

		// Write our memory and return the result
		return SetMemory(address, buffer);
	}

	// Set an unsigned int 16 array
	public static bool SetUInt16(uint address, UInt16[] value, bool IsBigEndian = true)
	{
		// Create our return variable
		byte[] buffer = new byte[value.Length * 0x2];

		// Build our return array
		for (int i = 0; i < value.Length; i++) Binary.SetUInt16(buffer, value[i], i * 0x2, IsBigEndian);

		// Write our memory and return the result
		return SetMemory(address, buffer);
	}

	// Set an unsigned int 32 array
	public static bool SetUInt32(uint address, UInt32[] value, bool IsBigEndian = true)
	{
		// Create our return variable
		byte[] buffer = new byte[value.Length * 0x4];

		// Build our return array
		for (int i = 0; i < value.Length; i++) Binary.SetUInt32(buffer, value[i], i * 0x4, IsBigEndian);

		// Write our memory and return the result
		return SetMemory(address, buffer);
	}

	// Set an unsigned int 64 array
	public static bool SetUInt64(uint address, UInt64[] value, bool IsBigEndian = true)
	{
		// Create our return variable
		byte[] buffer = new byte[value.Length * 0x8];

		// Build our return array
		for (int i = 0; i < value.Length; i++) Binary.SetUInt64(buffer, value[i], i * 0x8, IsBigEndian);

		// Write our memory and return the result
		return SetMemory(address, buffer);
	}

	// Set a single array
	public static bool SetFloat(uint address, Single[] value, bool IsBigEndian = true)
	{
		// Create our return variable
		byte[] buffer = new byte[value.Length * 0x4];

		// Build our return array
		for (int i = 0; i < value.Length; i++) Binary.SetFloat(buffer, value[i], i * 0x4, IsBigEndian);

		// Write our memory and return the result
		return SetMemory(address, buffer);
	}

	// Set a double array
	public static bool SetDouble(uint address, Double[] value, bool IsBigEndian = true)
	{
		// Create our return variable
		byte[] buffer = new byte[value.Length * 0x8];

		// Build our return array
		for (int i = 0; i < value.Length; i++) Binary.SetDouble(buffer, value[i], i * 0x8, IsBigEndian);

		// Write our memory and return the result
		return SetMemory(address, buffer);
	}
	#endregion
	#endregion
	/// <summary>
	/// Binds the exports of ps3tmapi.dll at run time. Every call uses target 0, and the process
	/// calls also use unit 0 and thread 0. GetMemory discards the status it receives.
	/// </summary>
	private static class TMAPI
	{
		#region "Delegate Functions"

		/// <summary>
		/// The calling convention must match the exports. A mismatch corrupts the stack on every
		/// call.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int DE_SNPS3Connect(int target, string application);
		/// <summary>
		/// These delegates stay null until Initialize finds the module. PS3 checks hModule before
		/// it calls any of them.
		/// </summary>
		private static DE_SNPS3Connect SNPS3Connect;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int DE_SNPS3Disconnect(int target);
		private static DE_SNPS3Disconnect SNPS3Disconnect;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int DE_SNPS3InitTargetComms();
		private static DE_SNPS3InitTargetComms SNPS3InitTargetComms;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int DE_SNPS3ProcessAttach(int target, uint unit, uint pid);
		private static DE_SNPS3ProcessAttach SNPS3ProcessAttach;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int DE_SNPS3ProcessContinue(int target, uint processID);
		private static DE_SNPS3ProcessContinue SNPS3ProcessContinue;

		/// <summary>
		/// This is called twice. Passing IntPtr.Zero only fills count, and the second call fills a
		/// buffer sized from that count.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int DE_SNPS3ProcessList(int target, ref uint count, IntPtr pids);
		private static DE_SNPS3ProcessList SNPS3ProcessList;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int DE_SNPS3ProcessMemory(int target, uint unit, uint pid, ulong thread, ulong address, int count, byte[] buffer);
		/// <summary>
		/// Reading and writing share one signature, so the buffer is the source for a write and the
		/// destination for a read.
		/// </summary>
		private static DE_SNPS3ProcessMemory SNPS3ProcessSetMemory;
		private static DE_SNPS3ProcessMemory SNPS3ProcessGetMemory;
		#endregion

		// Declarations
		private static uint ProcessID = 0;
		/// <summary>
		/// Nonzero means the library loaded. PS3 treats this as the sign that the delegates are
		/// ready to call.
		/// </summary>
		public static IntPtr hModule = IntPtr.Zero;

		/// <summary>
		/// The path is built from the machine-level SN_PS3_PATH variable plus \bin\ps3tmapi.dll.
		/// Any exception while building it or loading the library is swallowed, hModule stays zero,
		/// and the method returns false.
		/// </summary>
		public static bool Initialize()
		{
			// Load PS3TMAPI.dll from SN-PS3_PATH
			try
			{
				// Load a reference to PS3TMAPI.dll
				string DLLPath = Environment.GetEnvironmentVariable("SN_PS3_PATH", EnvironmentVariableTarget.Machine) + "\\bin\\ps3tmapi.dll";

				// Validate dll exists
				if (File.Exists(DLLPath))

					// Load the dll
					hModule = LoadLibrary(DLLPath);
			}
			catch { }

			// Validate hModule is not 0
			if (hModule != IntPtr.Zero)
			{
				// Get a 'reference' to our methods
				SNPS3InitTargetComms = (DE_SNPS3InitTargetComms)Marshal.GetDelegateForFunctionPointer(GetProcAddress(hModule, "SNPS3InitTargetComms"), typeof(DE_SNPS3InitTargetComms));
				// Every export must exist. A zero address from GetProcAddress makes
				// GetDelegateForFunctionPointer throw, and this part sits outside the try block.
				SNPS3Connect = (DE_SNPS3Connect)Marshal.GetDelegateForFunctionPointer(GetProcAddress(hModule, "SNPS3Connect"), typeof(DE_SNPS3Connect));
				SNPS3ProcessList = (DE_SNPS3ProcessList)Marshal.GetDelegateForFunctionPointer(GetProcAddress(hModule, "SNPS3ProcessList"), typeof(DE_SNPS3ProcessList));
				SNPS3ProcessContinue = (DE_SNPS3ProcessContinue)Marshal.GetDelegateForFunctionPointer(GetProcAddress(hModule, "SNPS3ProcessContinue"), typeof(DE_SNPS3ProcessContinue));
				SNPS3ProcessAttach = (DE_SNPS3ProcessAttach)Marshal.GetDelegateForFunctionPointer(GetProcAddress(hModule, "SNPS3ProcessAttach"), typeof(DE_SNPS3ProcessAttach));
				SNPS3ProcessSetMemory = (DE_SNPS3ProcessMemory)Marshal.GetDelegateForFunctionPointer(GetProcAddress(hModule, "SNPS3ProcessSetMemory"), typeof(DE_SNPS3ProcessMemory));
				SNPS3ProcessGetMemory = (DE_SNPS3ProcessMemory)Marshal.GetDelegateForFunctionPointer(GetProcAddress(hModule, "SNPS3ProcessGetMemory"), typeof(DE_SNPS3ProcessMemory));
				SNPS3Disconnect = (DE_SNPS3Disconnect)Marshal.GetDelegateForFunctionPointer(GetProcAddress(hModule, "SNPS3Disconnect"), typeof(DE_SNPS3Disconnect));

				return true;
			}
			return false;
		}

		/// <summary>
		/// Target comms have to be initialised before SNPS3Connect. If that step fails, no connect
		/// is attempted.
		/// </summary>
		public static bool Connect()
		{
			// Initialize the target comms
			if (SUCCESS(SNPS3InitTargetComms()))

				// Return our connected result
				return SUCCESS(SNPS3Connect(0, null));

			// Return a failed state
			return false;
		}

		/// <summary>
		/// Attaches to the first listed process and then continues it. ProcessID changes only when
		/// both calls succeed, so a failed attach keeps the earlier ID.
		/// </summary>
		public static bool Attach()
		{
			// Attach
			bool attached = false;
			// Passed by reference. The first list call writes the process count here, which sizes
			// the allocation of count * 4 bytes, one uint each. For example, 3 processes need 12
			// bytes.
			uint count = 0;

			// Get the amount of processes
			if (SUCCESS(SNPS3ProcessList(0, ref count, IntPtr.Zero)))
			{
				// Set our variable
				IntPtr pids = IntPtr.Zero;

				// Allocate enough memory for all the processes
				try { pids = Marshal.AllocHGlobal((int)count * 4); }
				catch { }

				// Get the array of processes
				if (pids != IntPtr.Zero && SUCCESS(SNPS3ProcessList(0, ref count, pids)))
				{
					// Create our array to hold our data
					uint[] processIDs = new uint[count];

					// Iterate each process retrieving it's process identifier
					for (uint i = 0; i < count; i++)
						processIDs[i] = (uint)Marshal.PtrToStructure(new IntPtr(pids.ToInt64() + (Marshal.SizeOf(processIDs[0]) * i)), typeof(uint));

					// Validate we have at least 1 process to attach to
					if (processIDs.Length > 0)
					{
						// Attach to the first process, then continue it
						if (SUCCESS(SNPS3ProcessAttach(0, 0, processIDs[0]))
							&& SUCCESS(SNPS3ProcessContinue(0, processIDs[0])))
						{
							// Set our sessionID
							ProcessID = processIDs[0];

							// Successfully attached
							attached = true;
						}
					}
				}

				// Free our handle
				if (pids != IntPtr.Zero) Marshal.FreeHGlobal(pids);
			}

			// Return our result
			return attached;
		}

		/// <summary>
		/// Disconnects target 0, the same target the attach and memory calls use.
		/// </summary>
		public static bool Disconnect()
		{
			// Set our return variable
			return SUCCESS(SNPS3Disconnect(0));
		}


		/// <summary>
		/// Reads into a throwaway buffer and reports only the status, so nothing read comes back to
		/// the caller.
		/// </summary>
		public static bool CheckMemory(uint address, int length)
		{
			return SUCCESS(SNPS3ProcessGetMemory(0, 0, ProcessID, 0, address, length, new byte[length]));
		}

		// Set memory on the PS3
		public static bool SetMemory(uint address, byte[] buffer)
		{
			// Write our memory and return the result
			return SUCCESS(SNPS3ProcessSetMemory(0, 0, ProcessID, 0, address, buffer.Length, buffer));
		}

		// Get memory on the PS3
		public static byte[] GetMemory(uint address, int length)
		{
			// Read our memory
			byte[] buffer = new byte[length];

			// Read our memory
			SNPS3ProcessGetMemory(0, 0, ProcessID, 0, address, length, buffer);

			// Return our memory
			return buffer;
		}

		// Check for success
		private static bool SUCCESS(int value)
		{
			// TMAPI treats any non-negative return as success, and only negative values count as
			// failure.
			return (value >= 0x00000000);
		}
	}


	/// <summary>
	/// Binds the exports of CCAPI.dll at run time. Memory calls go to the process chosen by Attach,
	/// and GetMemory discards the status it receives.
	/// </summary>
	private static class CCAPI
	{
		#region "Delegate Functions"

		/// <summary>
		/// Must match the calling convention of the exports, as in TMAPI.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int DE_ConnectConsole(string ipaddress);
		private static DE_ConnectConsole ConnectConsole;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int DE_DisconnectConsole();
		private static DE_DisconnectConsole DisconnectConsole;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int DE_GetProcessList(ref uint count, IntPtr pids);
		private static DE_GetProcessList GetProcessList;

		/// <summary>
		/// The callee fills pname. Attach decodes it with Encoder and searches it for "flash".
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int DE_GetProcessName(uint pid, byte[] pname);
		private static DE_GetProcessName GetProcessName;

		/// <summary>
		/// One signature serves both reading and writing. The size is unsigned, so callers cast
		/// their int lengths.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int DE_ProcessMemory(uint pid, ulong address, uint size, byte[] buffer);
		private static DE_ProcessMemory SetProcessMemory;
		private static DE_ProcessMemory GetProcessMemory;
		#endregion

		// Declarations
		private static uint ProcessID = 0;
		/// <summary>
		/// Nonzero means the library loaded. PS3 checks this before any CCAPI call.
		/// </summary>
		public static IntPtr hModule = IntPtr.Zero;

		/// <summary>
		/// Loads the library only when the registry "version" value is exactly one of the strings
		/// below. A missing or different value leaves hModule zero, and the method returns false.
		/// </summary>
		public static bool Initialize()
		{
			// Load CCAPI.dll from its install folder
			try
			{
				// Load a reference to CCAPI.dll
				switch (Registry.GetValue("HKEY_CURRENT_USER\\Software\\FrenchModdingTeam\\CCAPI\\ConsoleManager", "version", null) as string)
				{
					// These are exact string matches, so a different version string skips the load
					// entirely.
					case "2.60":
					case "2.70":
						// Get the path to CCAPI
						string path = Registry.GetValue("HKEY_CURRENT_USER\\Software\\FrenchModdingTeam\\CCAPI\\InstallFolder", "path", null) as string;

						// Validate the installation exists
						if (path != null)
						{
							// Validate that the dll exists
							string DLLPath = path + "\\CCAPI.dll";
							// If the file is missing, hModule stays zero and the method reports
							// failure.
							if (File.Exists(DLLPath))

								// Load the dll
								hModule = LoadLibrary(DLLPath);

							break;
						}
						break;
				}
			}
			catch { }

			// Validate hModule is not 0
			if (hModule != IntPtr.Zero)
			{
				// Get a 'reference' to our methods
				ConnectConsole = (DE_ConnectConsole)Marshal.GetDelegateForFunctionPointer(PS3.GetProcAddress(hModule, "CCAPIConnectConsole"), typeof(DE_ConnectConsole));
				// A missing export makes GetDelegateForFunctionPointer throw here, outside the try
				// block.
				GetProcessList = (DE_GetProcessList)Marshal.GetDelegateForFunctionPointer(PS3.GetProcAddress(hModule, "CCAPIGetProcessList"), typeof(DE_GetProcessList));
				GetProcessName = (DE_GetProcessName)Marshal.GetDelegateForFunctionPointer(PS3.GetProcAddress(hModule, "CCAPIGetProcessName"), typeof(DE_GetProcessName));
				SetProcessMemory = (DE_ProcessMemory)Marshal.GetDelegateForFunctionPointer(PS3.GetProcAddress(hModule, "CCAPISetMemory"), typeof(DE_ProcessMemory));
				GetProcessMemory = (DE_ProcessMemory)Marshal.GetDelegateForFunctionPointer(PS3.GetProcAddress(hModule, "CCAPIGetMemory"), typeof(DE_ProcessMemory));
				DisconnectConsole = (DE_DisconnectConsole)Marshal.GetDelegateForFunctionPointer(PS3.GetProcAddress(hModule, "CCAPIDisconnectConsole"), typeof(DE_DisconnectConsole));

				return true;
			}
			return false;
		}

		public static bool Connect(string ipAddress)
		{
			// Connect and return result
			return SUCCESS(ConnectConsole(ipAddress));
		}

		/// <summary>
		/// Records the first process whose name does not contain "flash". No attach call is made;
		/// only ProcessID is set. A failed name lookup ends the search with no process chosen, and
		/// ProcessID keeps its earlier value.
		/// </summary>
		public static bool Attach()
		{

			// Attach
			bool attached = false;
			// Filled by the first GetProcessList call and used to size the buffer of count * 4
			// bytes.
			uint count = 0;

			// Get the amount of processes
			if (SUCCESS(GetProcessList(ref count, IntPtr.Zero)))
			{
				// Set our variable
				IntPtr pids = IntPtr.Zero;

				// Allocate enough memory for all the processes
				try { pids = Marshal.AllocHGlobal((int)count * 4); }
				catch { }

				// Get the array of processes
				if (pids != IntPtr.Zero && SUCCESS(GetProcessList(ref count, pids)))
				{
					// Create our array to hold our data
					uint[] processIDs = new uint[count];

					// Iterate each process retrieving it's process identifier
					for (uint i = 0; i < count; i++)
						processIDs[i] = (uint)Marshal.PtrToStructure(new IntPtr(pids.ToInt64() + (Marshal.SizeOf(processIDs[0]) * i)), typeof(uint));

					// Validate we have at least 1 process to attach to
					if (processIDs.Length > 0)
					{
						// Iterate each process until we find one that is not the flash process.
						for (int i = 0; i < processIDs.Length; i++)
						{
							// Create out array to hold the process name
							byte[] pname = new byte[0x201];

							// Get the process name
							if (SUCCESS(GetProcessName(processIDs[i], pname)))
							{
								// Skip the flash process
								if (!Encoder.GetString(pname).Contains("flash"))
								{
									// Set our sessionID
									ProcessID = processIDs[i];

									// Successfully attached
									attached = true;

									// Success, exit
									break;
								}
							}
							else
							{
								// Failed to get process name, exit
								break;
							}
						}
					}
				}

				// Free our handle
				if (pids != IntPtr.Zero) Marshal.FreeHGlobal(pids);
			}

			// Return our result
			return attached;
		}

		public static bool Disconnect()
		{
			// Disconnect and return result
			return SUCCESS(DisconnectConsole());
		}

		public static bool CheckMemory(uint address, int length)
		{
			// The int length is cast to uint. The buffer is discarded, and only the status is
			// returned.
			return SUCCESS(GetProcessMemory(ProcessID, address, (uint)length, new byte[length]));
		}

		// Set memory on the PS3
		public static bool SetMemory(uint address, byte[] buffer)
		{
			// Write our memory and return the result
			return SUCCESS(SetProcessMemory(ProcessID, address, (uint)buffer.Length, buffer));
		}

		// Get memory on the PS3
		public static byte[] GetMemory(uint address, int length)
		{
			// Read our memory
			byte[] buffer = new byte[length];

			// Read our memory
			GetProcessMemory(ProcessID, address, (uint)length, buffer);

			// Return our memory
			return buffer;
		}


		// Check for success
		private static bool SUCCESS(int value)
		{
			// CCAPI succeeds only on exactly zero, unlike TMAPI, which accepts any non-negative
			// value.
			return value == 0;
		}
	}
}
