/*
 * Runs the program's Main in-process against device folders built under a fresh temporary root,
 * and checks its console output and the files it writes. The constructor lays out three devices
 * and points MEDIADEVICES_ROOT at them before each test, MediaDevice.GetDevices reads that
 * variable, and Dispose removes the tree afterwards.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace MiriVel.Tests
{
    // Runs the program's own Main against device folders made under a temporary MEDIADEVICES_ROOT.
    public class ProgramTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public ProgramTests()
        {
            Directory.CreateDirectory(Path.Combine(root, "Glass VISION", "Internal storage", "Download"));
            Directory.CreateDirectory(Path.Combine(root, "Band TRACKER", "Internal storage", "Download"));
            // The last test expects /sdcard/Download to reach this folder, whose storage name
            // differs from the other devices.
            Directory.CreateDirectory(Path.Combine(root, "Phone", "内部存储", "Download"));
            // The variable is process-wide, so it stays set until the next test's constructor
            // replaces it.
            Environment.SetEnvironmentVariable("MEDIADEVICES_ROOT", root);
        }

        public void Dispose()
        {
            // A recursive delete also removes the files that tests push or write.
            Directory.Delete(root, true);
        }

        private static string Run(params string[] args)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // Main is found by reflection on the MiriVel assembly and gets args as its single
                // string[] argument.
                Assembly.Load("MiriVel").EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                // Restoring in finally keeps a throwing Main from leaving later output redirected.
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void DevicesListsTaggedDevicesUnderTheirSerials()
        {
            string output = Run("devices");
            Assert.StartsWith("List of devices attached", output);
            // The expected columns are the serial, the state word, then the folder name as the
            // description.
            Assert.Contains("881EFD3BF40E4FF1        device        Band TRACKER", output);
            Assert.Contains("0123456789ABCDEF        device        Glass VISION", output);
            Assert.Contains("Phone        device        Phone", output);
        }

        [Fact]
        public void PushCopiesTheFileIntoTheMappedFolder()
        {
            string file = Path.Combine(root, "note.txt");
            File.WriteAllText(file, "hello");
            Run("-s", "0123456789ABCDEF", "push", file, "/sdcard/Download/");
            Assert.Equal("hello", File.ReadAllText(Path.Combine(root, "Glass VISION", "Internal storage", "Download", "note.txt")));
            // Without a trailing slash, the push must still land in the same folder.
            Run("-s", "881EFD3BF40E4FF1", "push", file, "/sdcard/Download");
            Assert.Equal("hello", File.ReadAllText(Path.Combine(root, "Band TRACKER", "Internal storage", "Download", "note.txt")));
        }

        [Fact]
        public void ShellLsListsTheMappedFolder()
        {
            File.WriteAllText(Path.Combine(root, "Band TRACKER", "Internal storage", "Download", "a.txt"), "");
            string output = Run("-s", "881EFD3BF40E4FF1", "shell", "ls /sdcard/Download/");
            Assert.Contains("\\Internal storage\\Download\\a.txt", output);
        }

        [Fact]
        public void DeviceWithoutATagUsesTheChineseStorageFolder()
        {
            File.WriteAllText(Path.Combine(root, "Phone", "内部存储", "Download", "b.txt"), "");
            // The serial is uppercased while devices lists "Phone", yet the test expects this
            // device to be found.
            string output = Run("-s", "PHONE", "shell", "ls /sdcard/Download");
            Assert.Contains("\\内部存储\\Download\\b.txt", output);
        }

        [Fact]
        public void UnknownDeviceIsReported()
        {
            // This is an exact match, so Main must write only the message, the serial with no
            // separator, and one newline.
            Assert.Equal("unable to find devicesNOPE" + Environment.NewLine, Run("-s", "NOPE", "shell", "ls /sdcard/"));
        }
    }
}
