// Stand-in for the Plugin.DeviceInfo plug-in (not served here): this machine's values, on the
// Android platform the app is written for. The phone stand-in may set the device's Id.
using System;
using Plugin.DeviceInfo.Abstractions;

namespace Plugin.DeviceInfo.Abstractions
{
    public enum Platform { Android }
}

namespace Plugin.DeviceInfo
{
    public class CrossDeviceInfo
    {
        public static CrossDeviceInfo Current { get; } = new CrossDeviceInfo();

        public string Id { get; set; } = Environment.MachineName;

        public string Model => Environment.MachineName;

        public string Version => Environment.OSVersion.Version.ToString();

        public Platform Platform => Platform.Android;
    }
}
