/*
 * Lists serial-port devices whose hardware ID carries vendor 20B1 and product 0401 each time the
 * console receives "Next". Main reruns one WMI query for Plug and Play entities named with "(COM"
 * and passes each DeviceID to GetPropertyFromDeviceID to extract VID and PID.
 */
using System;
using System.Management;

namespace CDCPortScanner
{
    class Program
    {
        static void Main(string[] args)
        {

            ManagementObjectSearcher searcher = new ManagementObjectSearcher(
                "SELECT * FROM Win32_PnPEntity WHERE Name LIKE '%(COM%'");

            // Runs until the process is stopped; any line other than exactly "Next" is ignored.
            while (true)
            {
                string input = Console.ReadLine();
                if (input == "Next")
                {
                    using ManagementObjectCollection retObjects = searcher.Get();
                    // An empty first result prints the message directly; otherwise the query is
                    // run again for the enumeration below.
                    if (retObjects.Count > 0)
                    {
                        bool devicefound = false;
                        using ManagementObjectCollection devices = searcher.Get();
                        foreach (ManagementObject queryobj in devices)
                        {
                            string name = queryobj["Name"]?.ToString();
                            string deviceId = queryobj["DeviceID"]?.ToString();
                            // Name and DeviceID are already held as strings, so the object can be
                            // released here.
                            queryobj.Dispose();

                            if (!string.IsNullOrEmpty(deviceId))
                            {
                                string vid = GetPropertyFromDeviceID(deviceId, "VID_");
                                string pid = GetPropertyFromDeviceID(deviceId, "PID_");

                                
                                if (vid == "20B1" && pid == "0401")
                                {
                                    Console.WriteLine($"Device: {name}");
                                    devicefound = true;
                                }
                            }
                        }

                        // Printed once, only when no entity matched both IDs.
                        if (!devicefound)
                        {
                            Console.WriteLine("No device found");
                        }
                    }
                    else
                    {
                        Console.WriteLine("No device found");
                    }
                }
            }
        }

        /// <summary>
        /// For "USB\VID_20B1&amp;PID_0401&amp;MI_00" and key "VID_", the value runs from after the
        /// key to the next '&amp;', giving "20B1"; null when the key is absent, no '&amp;' follows,
        /// or the value is empty.
        /// </summary>
        static string GetPropertyFromDeviceID(string deviceId, string key)
        {
            int startIndex = deviceId.IndexOf(key);
            if (startIndex >= 0)
            {
                startIndex += key.Length;
                int endIndex = deviceId.IndexOf('&', startIndex);
                if (endIndex > startIndex)
                {
                    return deviceId.Substring(startIndex, endIndex - startIndex);
                }
            }
            return null;
        }
    }
}
