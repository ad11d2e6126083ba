using System;


/// <summary>
/// Runs each part once, as a tool built on Program would: Example USERNAME TMAPI|CCAPI IP
/// </summary>
class Example
{
    /// <summary>
    /// A game address inside the console's memory.
    /// </summary>
    private const uint Address = 0x20000;

    static int Main(string[] args)
    {
        if (args.Length != 3)
        {
            Console.WriteLine("Usage: Example USERNAME TMAPI|CCAPI IP");
            return 1;
        }
        if (!Global.IsValidUsername(args[0]))
        {
            Console.WriteLine("Invalid username: " + args[0]);
            return 1;
        }
        if (!Global.IsValidIP(args[2]))
        {
            Console.WriteLine("Invalid IP: " + args[2]);
            return 1;
        }

        /* Settings */
        Global.Username = args[0];
        Global.CurrentAPI = (API)Enum.Parse(typeof(API), args[1], true);
        Global.CurrentIP = args[2];
        Global.Write();
        Global.Read();
        Console.WriteLine(Global.WelcomeOwner + Global.Username);
        Console.WriteLine("HWID: " + Global.GetHWID());

        /* Console */
        Console.WriteLine("Initialize: " + PS3.Initialize() + ", available: " + PS3.AvailableAPIs);
        PS3.CurrentAPI = Global.CurrentAPI;
        bool connected = PS3.Connect(Global.CurrentIP);
        Console.WriteLine("Connect to " + Global.CurrentIP + " with " + PS3.CurrentAPI + ": " + connected);
        if (!connected) return 1;
        bool attached = PS3.Attach();
        Console.WriteLine("Attach: " + attached + ", IsAttached: " + PS3.IsAttached());
        if (!attached) return 1;

        Console.WriteLine("SetString: " + PS3.SetString(Address, Global.Tringle) + ", GetString: " + PS3.GetString(Address));
        Console.WriteLine("SetInt32: " + PS3.SetInt32(Address, 1337) + ", GetInt32: " + PS3.GetInt32(Address));
        Console.WriteLine("SetFloat: " + PS3.SetFloat(Address, new float[] { 1.5f, -2.25f }) + ", GetFloat: " + string.Join(", ", PS3.GetFloat(Address, 2)));
        Console.WriteLine("Disconnect: " + PS3.Disconnect());
        return 0;
    }
}
