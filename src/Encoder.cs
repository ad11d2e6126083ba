using System.Text;

/// <summary>
/// Turns the ASCII strings of the game's memory into bytes and back.
/// </summary>
internal static class Encoder
{
	// Get our string's bytes
	public static byte[] GetBytes(string value)
	{
		// Return our ASCII bytes
		return Encoding.ASCII.GetBytes(value);
	}

	// Get our bytes' string
	public static string GetString(byte[] buffer)
	{
		// Return our ASCII string
		return Encoding.ASCII.GetString(buffer);
	}
}
