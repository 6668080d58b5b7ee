// Stand-in for the MediaDevices NuGet package and the MTP device behind it, for hosts without
// Windows Portable Devices. Each folder under the folder named by MEDIADEVICES_ROOT is one
// attached device, its folder name the description; a device path such as
// "\Internal storage\Download\" is that folder inside the device's folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MediaDevices
{
    public class MediaDevice
    {
        private readonly string folder;
        private bool connected;

        private MediaDevice(string folder)
        {
            this.folder = folder;
        }

        public string Description => Path.GetFileName(folder);

        public static IEnumerable<MediaDevice> GetDevices()
        {
            string root = Environment.GetEnvironmentVariable("MEDIADEVICES_ROOT");
            if (string.IsNullOrEmpty(root) || !Directory.Exists(root))
            {
                return Enumerable.Empty<MediaDevice>();
            }
            return Directory.GetDirectories(root).OrderBy(d => d, StringComparer.Ordinal).Select(d => new MediaDevice(d)).ToList();
        }

        public void Connect()
        {
            connected = true;
        }

        public void Disconnect()
        {
            connected = false;
        }

        public void UploadFile(Stream source, string path)
        {
            using (FileStream target = new FileStream(LocalPath(path), FileMode.Create))
            {
                source.CopyTo(target);
            }
        }

        public string[] GetFiles(string path)
        {
            string prefix = path.TrimEnd('\\') + "\\";
            return Directory.GetFiles(LocalPath(path)).Select(f => prefix + Path.GetFileName(f)).OrderBy(f => f, StringComparer.Ordinal).ToArray();
        }

        private string LocalPath(string path)
        {
            if (!connected)
            {
                throw new InvalidOperationException("Not connected.");
            }
            string[] parts = path.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            return Path.Combine(new[] { folder }.Concat(parts).ToArray());
        }
    }
}
