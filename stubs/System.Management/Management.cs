// Stand-in for Windows' WMI, which runs on Windows alone: it reads each class table from
// <class>.tsv in the folder named by WMI_DATA, property names first, then an instance a line.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObject : Dictionary<string, object>, IDisposable { public void Dispose() { } }

    public class ManagementObjectCollection : List<ManagementObject>, IDisposable { public void Dispose() { } }

    public class ManagementObjectSearcher
    {
        readonly string query;

        public ManagementObjectSearcher(string query)
        {
            this.query = query;
        }

        // Reads the table anew; LIKE ignores case, as in WQL.
        public ManagementObjectCollection Get()
        {
            Match match = Regex.Match(query, @"FROM (\w+)( WHERE (\w+) LIKE '(.*)')?", RegexOptions.IgnoreCase);
            string[] lines = File.ReadAllLines(
                Path.Combine(Environment.GetEnvironmentVariable("WMI_DATA"), match.Groups[1] + ".tsv"));
            string[] names = lines[0].Split('\t');
            string like = "^" + string.Join(".*", match.Groups[4].Value.Split('%').Select(Regex.Escape)) + "$";
            ManagementObjectCollection result = new ManagementObjectCollection();
            foreach (string line in lines.Skip(1))
            {
                ManagementObject instance = new ManagementObject();
                foreach ((string name, string value) in names.Zip(line.Split('\t')))
                {
                    instance[name] = value;
                }
                if (!match.Groups[2].Success
                    || Regex.IsMatch((string)instance[match.Groups[3].Value], like, RegexOptions.IgnoreCase))
                {
                    result.Add(instance);
                }
            }
            return result;
        }
    }
}
