/*
 * Checks the built program end to end: Expect gives it a Win32_PnPEntity table through WMI_DATA,
 * types commands on its standard input and compares its standard output line by line.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace CDCPortScanner.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Of the three sample rows, only this one should be named.
        /// </summary>
        const string Match = "Serial (COM3)\tUSB\\VID_20B1&PID_0401&MI_00\n";
        const string NoComPort = "Composite\tUSB\\VID_20B1&PID_0401&MI_00\n";
        const string OtherVendor = "Serial (COM5)\tUSB\\VID_0403&PID_0401&MI_00\n";

        // Runs the program on a table, types the input, reads the output, waits a second for no
        // more, and kills it.
        static void Expect(string table, string[] input, params string[] output)
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            // The header names the two properties each row fills, since the searcher takes names
            // from the first line.
            File.WriteAllText(Path.Combine(folder, "Win32_PnPEntity.tsv"), "Name\tDeviceID\n" + table);
            ProcessStartInfo start = new ProcessStartInfo(
                "dotnet", Path.Combine(AppContext.BaseDirectory, "CDCPortScanner.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            start.Environment["WMI_DATA"] = folder;
            using Process process = Process.Start(start);
            try
            {
                process.StandardInput.Write(string.Join("\n", input) + "\n");
                foreach (string line in output)
                {
                    Assert.Equal(line, process.StandardOutput.ReadLineAsync().WaitAsync(TimeSpan.FromSeconds(30)).Result);
                }
                // Any further line within a second fails the test, so extra output is caught.
                Assert.False(process.StandardOutput.ReadLineAsync().Wait(1000));
            }
            finally
            {
                process.Kill();
            }
        }

        [Fact]
        public void NextNamesEachMatchingComPortAndOtherInputIsIgnored()
        {
            // Between the two expected ports sit rows with no COM port, another vendor, another
            // product id and an empty device id, none of which may be named.
            string table = Match + NoComPort + OtherVendor + Match.Replace("0401", "6001") + "Port (COM1)\t\n"
                + Match.Replace("COM3", "COM4");
            Expect(table, ["Hello", "next", "Next"], "Device: Serial (COM3)", "Device: Serial (COM4)");
        }

        [Fact]
        public void NextSaysNoDeviceFoundWhenNoComPortMatches()
        {
            Expect(OtherVendor, ["Next"], "No device found");
            Expect(NoComPort, ["Next"], "No device found");
        }
    }
}
