using System;
using System.IO;
using Xunit;

/// <summary>
/// Global: the username and IP checks and the settings file. Global is static, so its
/// tests stay in this one class.
/// </summary>
public class GlobalTests
{
    [Fact]
    public void WriteThenReadBringsEverySettingBack()
    {
        Global.Username = "Player_1";
        Global.IsRequested = true;
        Global.CurrentAPI = API.CCAPI;
        Global.CurrentIP = "127.0.0.1";
        Global.Write();
        Assert.True(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Global")));

        Global.Username = "Other";
        Global.IsRequested = false;
        Global.CurrentAPI = API.TMAPI;
        Global.CurrentIP = "0.0.0.0";
        Global.Read();

        Assert.Equal("Player_1", Global.Username);
        Assert.True(Global.IsRequested);
        Assert.Equal(API.CCAPI, Global.CurrentAPI);
        Assert.Equal("127.0.0.1", Global.CurrentIP);
    }

    [Fact]
    public void ReadKeepsUsernameWhenItsElementIsEmpty()
    {
        Global.Username = "";
        Global.CurrentIP = "127.0.0.1";
        Global.Write();

        Global.Username = "Kept";
        Global.CurrentIP = "0.0.0.0";
        Global.Read();

        Assert.Equal("Kept", Global.Username);
        Assert.Equal("127.0.0.1", Global.CurrentIP);
    }

    [Fact]
    public void GetHWIDHashesThisMachineOnce()
    {
        string hwid = Global.GetHWID();

        Assert.Matches("^[0-9A-Fa-f]{128}$", hwid);
        Assert.Same(hwid, Global.GetHWID());
        // The SHA-512 of an empty string: nothing was read
        Assert.False(hwid.Equals("cf83e1357eefb8bdf1542850d66d8007d620e4050b5715dc83f4a921d36ce9ce47d0d13c5d85f2b0ff8318d2877eec2f63b931bd47417a81a538327af927da3e", StringComparison.OrdinalIgnoreCase));
    }

    [Fact]
    public void ChecksAcceptGoodInputAndRefuseBad()
    {
        Assert.True(Global.IsValidUsername("Player_1"));
        Assert.True(Global.IsValidUsername("a-b"));
        foreach (string bad in new[] { "", "ab", "Player 1", "Player!", "ABCDEFGHIJKLMNOPQ" })
            Assert.False(Global.IsValidUsername(bad), bad);

        Assert.True(Global.IsValidIP("127.0.0.1"));
        foreach (string bad in new[] { "", "127.0.0", "127.0.0.1.1", "127.0.0.a", "1270.0.0.1" })
            Assert.False(Global.IsValidIP(bad), bad);

        Assert.True(PS3.IsValidIP("127.0.0.1"));
        Assert.False(PS3.IsValidIP("127.0.0"));
        Assert.False(PS3.IsValidIP(null));
    }
}
