/*
 * Works as a small command-line tool for media devices found through the MediaDevices library.
 * "devices" lists the attached devices, and "-s" picks one device by name, then either uploads a
 * local file to it or lists a folder on it. A device whose upper-cased description holds the
 * VISION or TRACKER tag is listed under a fixed name, and GetMediaDeviceByDescription maps that
 * name back to the tag, so a listed name can be passed to "-s". ProcessTargetPath turns
 * "/sdcard/..." paths into device storage paths for both commands, and each device access sits
 * between Connect and Disconnect.
 */
using System;
using System.IO;

namespace MiriVel
{
    internal class Program
    {
        public const string ACTION_DEVICES = "devices";
        public const string ACTION_SHELL =  "-s";
        public const string VISION_NAME = "0123456789ABCDEF";
        public const string TRACKER_NAME = "881EFD3BF40E4FF1";
        public const string VISION_TAG = "VISION";
        public const string TRACKER_TAG = "TRACKER";
        public const string PREFIX_SAVE_PATH = "Internal storage";

        private static void Main(string[] args)
        {
            // With no arguments the program exits without output; an unknown first argument
            // reaches the default case and also does nothing.
            if (args == null || args.Length == 0)
            {
                return;
            }
            String action = args[0];
            switch (action)
            {
                case ACTION_DEVICES:

                    Console.WriteLine("List of devices attached");

                    foreach (MediaDevices.MediaDevice device in MediaDevices.MediaDevice.GetDevices())
                    {
                        String name = device.Description;
                        // Both tests run in turn, so a description containing both tags is listed
                        // under TRACKER_NAME.
                        if (device.Description.ToUpper().Contains(VISION_TAG))
                        {
                            name = VISION_NAME;
                        }
                        if (device.Description.ToUpper().Contains(TRACKER_TAG))
                        {
                            name = TRACKER_NAME;
                        }
                        Console.WriteLine(name + "        device        " + device.Description);
                    }
                    break;
                // Expected forms are: -s <name> push <local file> <device folder>, or -s <name>
                // shell "ls <device folder>".
                case ACTION_SHELL:
                    if (args.Length < 2)
                    {
                        Console.WriteLine("unable to find devices");
                        return;
                    }
                    MediaDevices.MediaDevice device2 = GetMediaDeviceByDescription(args[1]);
                    if (device2 == null)
                    {
                        Console.WriteLine("unable to find devices" + args[1]);
                        return;
                    }

                    // 文件推送
                    if (args.Length >= 5 && args[2].ToLower().Equals("push"))
                    {
                        String push_file = args[3].Replace("\\", "/");
                        String push_target = args[4];
                        // The file name is the text after the last '/', so "C:\data\a.txt" becomes
                        // "C:/data/a.txt" with the name "a.txt"; a path ending in a slash gives an
                        // empty name.
                        String[] dirs = push_file.Split('/');
                        String push_file_name = dirs[dirs.Length - 1];
                        Console.WriteLine(push_file);
                        Console.WriteLine(push_file_name);
                        Console.WriteLine(push_target);
                        // The target folder may end in '/' or not; the file name is joined with one '\'.
                        push_target = ProcessTargetPath(device2, push_target).TrimEnd('\\') + "\\" + push_file_name;
                        Console.WriteLine(push_target);
                        device2.Connect();

                        using (FileStream stream = File.OpenRead(push_file))
                        {
                            device2.UploadFile(stream, push_target);
                        }

                        device2.Disconnect();
                    }
                    // 获取磁盘文件列表
                    if (args.Length >= 4 && args[2].ToLower().Equals("shell"))
                    {
                        // Every "ls " in the argument is removed, not just a leading one. For
                        // example, "ls /sdcard/Download" becomes "/sdcard/Download", which becomes
                        // "\Internal storage\Download" on a VISION device.
                        String list_target = args[3].Replace("ls ", "");
                        list_target = ProcessTargetPath(device2, list_target);
                        device2.Connect();
                        foreach (String listed_file in device2.GetFiles(list_target))
                        {
                            Console.WriteLine(listed_file);
                        }
                        device2.Disconnect();
                    }
                    break;
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Maps a device-style path to a storage path on the device. For example,
        /// "/sdcard/Download/" on a VISION device becomes "\Internal storage\Download\". The tags
        /// are tested on the upper-cased description, as elsewhere.
        /// </summary>
        public static String ProcessTargetPath(MediaDevices.MediaDevice device, String path)
        {
            String name = device.Description.ToUpper();
            // Every "/sdcard" in the path is removed, wherever it appears.
            String target_path = path.Replace("/sdcard","");
            if (name.Contains(VISION_TAG) || name.Contains(TRACKER_TAG))
            {
                target_path = PREFIX_SAVE_PATH + target_path;
            }
            else
            {
                // A device without either tag gets the Chinese-language internal storage folder
                // name instead of PREFIX_SAVE_PATH.
                target_path = "内部存储" + target_path;
            }
            target_path = "\\" + target_path.Replace("/", "\\");
            return target_path;
        }

        /// <summary>
        /// Returns the first device whose upper-cased description contains the mapped name, or null
        /// if none does. desc is not upper-cased, so a name containing lower-case letters never
        /// matches.
        /// </summary>
        public static MediaDevices.MediaDevice GetMediaDeviceByDescription(string desc)
        {
            foreach (MediaDevices.MediaDevice device in MediaDevices.MediaDevice.GetDevices())
            {
                string deviceName = desc;
                if (desc.Equals(VISION_NAME))
                {
                    deviceName = VISION_TAG;
                }

                if (desc.Equals(TRACKER_NAME))
                {
                    deviceName = TRACKER_TAG;
                }

                if (device.Description.ToUpper().Contains(deviceName))
                {
                    return device;
                }
            }
            return null;
        }
    }
}
