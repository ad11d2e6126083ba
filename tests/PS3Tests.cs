using System;
using Xunit;

/// <summary>
/// PS3 through the console stand-ins that stubs/install puts in place. PS3 is static and
/// keeps its state, so its tests stay in this one class.
/// </summary>
public class PS3Tests
{
    private const uint Address = 0x20000;

    /// <summary>
    /// Selects the API named, then connects and attaches through it.
    /// </summary>
    private static void Open(string api)
    {
        PS3.Initialize();
        PS3.CurrentAPI = (API)Enum.Parse(typeof(API), api);
        Assert.True(PS3.Connect("127.0.0.1"));
        Assert.True(PS3.Attach());
    }

    [Fact]
    public void InitializeFindsBothLibraries()
    {
        Assert.True(PS3.Initialize());
        Assert.Equal(API.TMAPI | API.CCAPI, PS3.AvailableAPIs);
    }

    [Theory]
    [InlineData("TMAPI")]
    [InlineData("CCAPI")]
    public void ConnectsAttachesAndDisconnects(string api)
    {
        Open(api);
        Assert.True(PS3.IsAttached());
        Assert.True(PS3.Disconnect());
        Assert.False(PS3.IsAttached());
    }

    [Theory]
    [InlineData("TMAPI")]
    [InlineData("CCAPI")]
    public void ReadsBackWhatItWrites(string api)
    {
        Open(api);

        // Big-endian unless told, little-endian when asked
        Assert.True(PS3.SetInt32(Address, 0x12345678));
        Assert.Equal(new byte[] { 0x12, 0x34, 0x56, 0x78 }, PS3.GetMemory(Address, 4));
        Assert.Equal(0x12345678, PS3.GetInt32(Address));
        Assert.True(PS3.SetInt32(Address, 0x12345678, false));
        Assert.Equal(new byte[] { 0x78, 0x56, 0x34, 0x12 }, PS3.GetMemory(Address, 4));
        Assert.Equal(0x12345678, PS3.GetInt32(Address, false));

        // Every other type
        PS3.SetInt16(Address, -2); Assert.Equal(-2, PS3.GetInt16(Address));
        PS3.SetInt64(Address, -0x123456789A, false); Assert.Equal(-0x123456789A, PS3.GetInt64(Address, false));
        PS3.SetUInt16(Address, 0xFEDC); Assert.Equal(0xFEDC, PS3.GetUInt16(Address));
        PS3.SetUInt32(Address, 0xFEDCBA98, false); Assert.Equal(0xFEDCBA98, PS3.GetUInt32(Address, false));
        PS3.SetUInt64(Address, 0xFEDCBA9876543210); Assert.Equal(0xFEDCBA9876543210, PS3.GetUInt64(Address));
        PS3.SetFloat(Address, -1.5f, false); Assert.Equal(-1.5f, PS3.GetFloat(Address, false));
        PS3.SetDouble(Address, 2.25); Assert.Equal(new byte[] { 0x40, 0x02, 0, 0, 0, 0, 0, 0 }, PS3.GetMemory(Address, 8));
        Assert.Equal(2.25, PS3.GetDouble(Address));
        PS3.SetByte(Address, 0xAB); Assert.Equal(0xAB, PS3.GetByte(Address));
        PS3.SetBool(Address, true); Assert.True(PS3.GetBool(Address));
        PS3.SetBool(Address, new[] { false, true }); Assert.Equal(new[] { false, true }, PS3.GetBool(Address, 2));

        // An array, each element at its own offset
        Assert.True(PS3.SetInt16(Address, new short[] { 1, -2, 3 }));
        Assert.Equal(new byte[] { 0, 1, 0xFF, 0xFE, 0, 3 }, PS3.GetMemory(Address, 6));
        Assert.Equal(new short[] { 1, -2, 3 }, PS3.GetInt16(Address, 3));
        PS3.SetDouble(Address, new[] { 1.5, -2.25 }, false); Assert.Equal(new[] { 1.5, -2.25 }, PS3.GetDouble(Address, 2, false));

        // A string longer than one 80-byte chunk, with its trailing \0
        string text = new string('x', 90) + Global.Tringle;
        Assert.True(PS3.SetString(Address, text));
        Assert.Equal(text.TrimEnd('\0'), PS3.GetString(Address));
        Assert.Equal(text.TrimEnd('\0'), PS3.GetString(Address, 120));

        Assert.True(PS3.CheckMemory(Address, 4));
        Assert.False(PS3.CheckMemory(0xFFFFFF00, 0x10));
        Assert.False(PS3.SetMemory(0xFFFFFF00, new byte[0x10]));
        Assert.True(PS3.Disconnect());
    }

    [Fact]
    public void RefusesWithoutAnInterfaceOrWithAMalformedIP()
    {
        PS3.Initialize();
        PS3.CurrentAPI = API.NONE;
        Assert.False(PS3.Connect("127.0.0.1"));
        Assert.False(PS3.SetMemory(Address, new byte[1]));
        Assert.Null(PS3.GetMemory(Address, 1));

        PS3.CurrentAPI = API.CCAPI;
        Assert.False(PS3.Connect("127.0.0"));
    }
}
