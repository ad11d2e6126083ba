using System;

/// <summary>
/// Reads and writes numbers at an offset of a buffer, big-endian or little-endian as asked.
/// </summary>
internal static class Binary
{
	// Get our bytes in this machine's order, or back from it
	private static byte[] Order(byte[] buffer, int offset, int length, bool IsBigEndian)
	{
		// Copy our bytes
		byte[] bytes = new byte[length];
		Array.Copy(buffer, offset, bytes, 0, length);

		// Reverse them when the order asked is not this machine's
		if (IsBigEndian == BitConverter.IsLittleEndian) Array.Reverse(bytes);
		return bytes;
	}

	// Put our value's bytes into the buffer
	private static byte[] Set(byte[] buffer, byte[] value, int offset, bool IsBigEndian)
	{
		// Write our bytes in the order asked and return the buffer
		Array.Copy(Order(value, 0, value.Length, IsBigEndian), 0, buffer, offset, value.Length);
		return buffer;
	}

	#region Get

	// Get a int 16
	public static Int16 GetInt16(byte[] buffer, int offset, bool IsBigEndian)
	{
		return BitConverter.ToInt16(Order(buffer, offset, 0x2, IsBigEndian), 0);
	}

	// Get a int 32
	public static Int32 GetInt32(byte[] buffer, int offset, bool IsBigEndian)
	{
		return BitConverter.ToInt32(Order(buffer, offset, 0x4, IsBigEndian), 0);
	}

	// Get a int 64
	public static Int64 GetInt64(byte[] buffer, int offset, bool IsBigEndian)
	{
		return BitConverter.ToInt64(Order(buffer, offset, 0x8, IsBigEndian), 0);
	}

	// Get a unsigned int 16
	public static UInt16 GetUInt16(byte[] buffer, int offset, bool IsBigEndian)
	{
		return BitConverter.ToUInt16(Order(buffer, offset, 0x2, IsBigEndian), 0);
	}

	// Get a unsigned int 32
	public static UInt32 GetUInt32(byte[] buffer, int offset, bool IsBigEndian)
	{
		return BitConverter.ToUInt32(Order(buffer, offset, 0x4, IsBigEndian), 0);
	}

	// Get a unsigned int 64
	public static UInt64 GetUInt64(byte[] buffer, int offset, bool IsBigEndian)
	{
		return BitConverter.ToUInt64(Order(buffer, offset, 0x8, IsBigEndian), 0);
	}

	// Get a float
	public static Single GetFloat(byte[] buffer, int offset, bool IsBigEndian)
	{
		return BitConverter.ToSingle(Order(buffer, offset, 0x4, IsBigEndian), 0);
	}

	// Get a double
	public static Double GetDouble(byte[] buffer, int offset, bool IsBigEndian)
	{
		return BitConverter.ToDouble(Order(buffer, offset, 0x8, IsBigEndian), 0);
	}
	#endregion

	#region Set

	// Set a int 16
	public static byte[] SetInt16(byte[] buffer, Int16 value, int offset, bool IsBigEndian)
	{
		return Set(buffer, BitConverter.GetBytes(value), offset, IsBigEndian);
	}

	// Set a int 32
	public static byte[] SetInt32(byte[] buffer, Int32 value, int offset, bool IsBigEndian)
	{
		return Set(buffer, BitConverter.GetBytes(value), offset, IsBigEndian);
	}

	// Set a int 64
	public static byte[] SetInt64(byte[] buffer, Int64 value, int offset, bool IsBigEndian)
	{
		return Set(buffer, BitConverter.GetBytes(value), offset, IsBigEndian);
	}

	// Set a unsigned int 16
	public static byte[] SetUInt16(byte[] buffer, UInt16 value, int offset, bool IsBigEndian)
	{
		return Set(buffer, BitConverter.GetBytes(value), offset, IsBigEndian);
	}

	// Set a unsigned int 32
	public static byte[] SetUInt32(byte[] buffer, UInt32 value, int offset, bool IsBigEndian)
	{
		return Set(buffer, BitConverter.GetBytes(value), offset, IsBigEndian);
	}

	// Set a unsigned int 64
	public static byte[] SetUInt64(byte[] buffer, UInt64 value, int offset, bool IsBigEndian)
	{
		return Set(buffer, BitConverter.GetBytes(value), offset, IsBigEndian);
	}

	// Set a float
	public static byte[] SetFloat(byte[] buffer, Single value, int offset, bool IsBigEndian)
	{
		return Set(buffer, BitConverter.GetBytes(value), offset, IsBigEndian);
	}

	// Set a double
	public static byte[] SetDouble(byte[] buffer, Double value, int offset, bool IsBigEndian)
	{
		return Set(buffer, BitConverter.GetBytes(value), offset, IsBigEndian);
	}
	#endregion

	// Get our bytes as hexadecimal text
	public static string ToString(byte[] buffer)
	{
		return BitConverter.ToString(buffer).Replace("-", "");
	}
}
