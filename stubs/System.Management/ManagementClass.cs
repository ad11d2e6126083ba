// Stand-in for WMI (System.Management), which Mono does not have: only what Global.GetHWID calls.
// It answers from this machine's own facts, read when asked: Win32_Processor from /proc/cpuinfo,
// Win32_BIOS and Win32_BaseBoard from /sys/class/dmi/id. Other classes have no instance, and a
// property with no source is null, as WMI gives a missing value.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace System.Management
{
    public class ManagementClass
    {
        private readonly string ClassName;

        public ManagementClass(string path)
        {
            ClassName = path;
        }

        /// <summary>
        /// The one instance of this class on this machine, or none when nothing could be read.
        /// </summary>
        public ManagementObjectCollection GetInstances()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            switch (ClassName)
            {
                case "Win32_Processor":
                    if (File.Exists("/proc/cpuinfo"))
                    {
                        foreach (string line in File.ReadAllLines("/proc/cpuinfo"))
                        {
                            string[] pair = line.Split(new[] { ':' }, 2);
                            if (pair.Length < 2) continue;
                            string key = pair[0].Trim(), value = pair[1].Trim();
                            if (key == "model name" && !properties.ContainsKey("Name"))
                                properties["Name"] = value;
                            else if (key == "cpu MHz" && !properties.ContainsKey("MaxClockSpeed"))
                                properties["MaxClockSpeed"] = (uint)Math.Round(double.Parse(value, CultureInfo.InvariantCulture));
                        }
                    }
                    break;

                case "Win32_BIOS":
                    ReadDmi(properties, "SMBIOSBIOSVersion", "bios_version");
                    ReadDmi(properties, "SerialNumber", "product_serial");
                    ReadDmi(properties, "ReleaseDate", "bios_date");
                    break;

                case "Win32_BaseBoard":
                    ReadDmi(properties, "Model", "board_name");
                    ReadDmi(properties, "SerialNumber", "board_serial");
                    break;
            }
            return new ManagementObjectCollection(properties.Count > 0 ? new[] { new ManagementObject(properties) } : new ManagementObject[0]);
        }

        /// <summary>
        /// Sets property from a file of /sys/class/dmi/id, where it exists and can be read.
        /// </summary>
        private static void ReadDmi(Dictionary<string, object> properties, string property, string file)
        {
            try
            {
                string value = File.ReadAllText("/sys/class/dmi/id/" + file).Trim();
                if (value.Length > 0) properties[property] = value;
            }
            catch (Exception) { }
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly ManagementObject[] Instances;

        internal ManagementObjectCollection(ManagementObject[] instances)
        {
            Instances = instances;
        }

        public IEnumerator GetEnumerator()
        {
            return Instances.GetEnumerator();
        }

        public void Dispose() { }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> Properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            Properties = properties;
        }

        /// <summary>
        /// The property's value, or null when it has none.
        /// </summary>
        public object this[string propertyName]
        {
            get
            {
                object value;
                return Properties.TryGetValue(propertyName, out value) ? value : null;
            }
        }
    }
}
