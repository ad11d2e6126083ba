/*
 * Holds static state shared across the program: the selected API, the target IP, the username,
 * fixed display strings and a hardware fingerprint. GetHWID reads chosen WMI properties from the
 * first instance of several hardware classes, joins them into one string, and caches a SHA-512
 * hash of it in HWID. Write saves IsRequested, Username, CurrentAPI and CurrentIP to an XML file
 * under RUI.LocalPath, and Read parses that same layout back into these fields. Read needs the
 * Connection element's API attribute to name a member of API, or Enum.Parse throws.
 */
using System;
using System.Text.RegularExpressions;
using System.Management;
using System.Security.Cryptography;


class Global
{
    public static API CurrentAPI;
    public static bool QuitGame;
    public static string Username = "";

    public static string WelcomeOwner  = "\nWelcome: ";
    public static string IconP1  = "rank_prestige01\0";
    public static string Tringle = "^5Sample- ^6#\0";
    public static string GameInvaite  = "^5Sample-\0";
    public static string FPS  = "^5%i";

    public static string CurrentIP = "0.0.0.0";

    public static bool IsValidIP(string input)
    {
        return Regex.IsMatch(input, "^((25[0-5]|2[0-4][0-9]|[01]?[0-9]?[0-9])\\.){3}(25[0-5]|2[0-4][0-9]|[01]?[0-9]?[0-9])$");
    }

    public static bool IsValidUsername(string input)
    {
        // The anchors force the whole string to match, with a length of 3 to 16 characters, so
        // "ab" fails on length alone.
        return Regex.IsMatch(input, "^[0-9A-Za-z-_]{3,16}$");
    }

    public static string HWID = null;
    public static string GetHWID()
    {
        if (HWID == null)
        {
            string componentString = "";
            // In each row, the first entry is the WMI class name and the rest are property names
            // read from that class, in this order.
            string[][] components =                      
            {  
				new string[] {"Win32_Processor",      "Name",  "MaxClockSpeed",      "ProcessorID",      "UniqueID"}, 
				new string[] {"Win32_BIOS",           "SMBIOSBIOSVersion",   "SerialNumber",        "ReleaseDate",      "Version"}, 
				new string[] {"Win32_DiskDrive",      "Model",         "Signature",     "SerialNumber"}, 
				new string[] {"Win32_BaseBoard",      "Model",         "Name",          "SerialNumber"}, 
				new string[] {"Win32_VideoController","Name",          "DriverVersion"}, 
				new string[] {"Win32_LogicalDisk",    "VolumeSerialNumber"}
            };

            for (int i = 0; i < components.Length; i++)
            {
                // A row holding only a class name would be skipped, since it has no properties to
                // read.
                if (components[i].Length > 1)
                {
                    using (var instances = new ManagementClass(components[i][0]).GetInstances())
                    {
                        foreach (ManagementObject instance in instances)
                        {
                            for (int j = 1; j < components[i].Length; j++)
                            {
                                try
                                {
                                    // A missing or null property throws and is swallowed by the
                                    // empty catch, so that value is simply left out of the string.
                                    componentString += instance[components[i][j]].ToString();
                                }
                                catch { }
                            }
                            // Only the first instance of each class is used, for example the first
                            // disk drive, so extra hardware does not change the result.
                            break;
                        }
                    }
                }
            }

            /* The result is cached, since collecting the hardware information takes its time.
             * If GetHWID() is being called multiple times, it would otherwise load really slow. */

            HWID = Binary.ToString(new SHA512CryptoServiceProvider().ComputeHash(Encoder.GetBytes(componentString)));
        }

        // Later calls return the cached value without querying WMI again.
        return HWID;
    }

    public static bool IsRequested = false;
    public static void Write()
    {
        // Writes one Global element holding an IsRequested attribute, a Username child, and a
        // Connection child with an API attribute and the IP as text; Read looks for exactly these
        // names.
        using (var xmlWriter = RUI.XmlWrite(RUI.LocalPath + @"Global"))
        {
            xmlWriter.WriteStartElement("Global");
            xmlWriter.WriteAttributeString("IsRequested", IsRequested.ToString());

            /* Username */
            xmlWriter.WriteStartElement("Username");
            xmlWriter.WriteString(Username);
            xmlWriter.WriteEndElement();

            /* Connection */
            xmlWriter.WriteStartElement("Connection");
            // Stored as the enum name so Read can turn it back into a value with Enum.Parse.
            xmlWriter.WriteAttributeString("API", CurrentAPI.ToString());
            xmlWriter.WriteString(CurrentIP);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteEndElement();
        }
    }

    public static void Read()
    {
        using (var xmlReader = RUI.XmlReadAsFile(RUI.LocalPath + @"Global"))
        {
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    switch (xmlReader.Name)
                    {
                        case "Global":
                            // bool.ToString writes "True" or "False", which Convert.ToBoolean
                            // reads back; a missing attribute gives null, which converts to false.
                            IsRequested = Convert.ToBoolean(xmlReader["IsRequested"]);
                            break;

                        case "Username":
                            // Scans forward to the first text node inside Username; an empty
                            // element reaches its end tag first and leaves Username unchanged.
                            while (xmlReader.Read() && !(xmlReader.Name.Equals("Username") && (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement)))
                            {
                                if (xmlReader.NodeType == System.Xml.XmlNodeType.Text)
                                {
                                    Username = xmlReader.Value.Trim();
                                    break;
                                }
                            }
                            break;

                        case "Connection":
                            /* API */
                            CurrentAPI = (API)Enum.Parse(typeof(API), xmlReader["API"], true);
                            // Uses the same scan to read the IP text, which is trimmed and stored
                            // as it is.
                            while (xmlReader.Read() && !(xmlReader.Name.Equals("Connection") && (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement)))
                            {
                                if (xmlReader.NodeType == System.Xml.XmlNodeType.Text)
                                {
                                    CurrentIP = xmlReader.Value.Trim();
                                    break;
                                }
                            }
                            break;
                    }
                }
            }
        }
    }
}
