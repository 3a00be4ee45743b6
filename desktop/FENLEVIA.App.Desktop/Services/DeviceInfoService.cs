/*
 * Describes the desktop as a device: type, scale and camera are fixed, and the rest comes from the
 * machine, the OS and the runtime.
 */
using System;
using System.Runtime.InteropServices;
using FENLEVIA.App.Abstractions.Services;

namespace FENLEVIA.App.Desktop.Services
{
    public class DeviceInfoService : IDeviceInfoService
    {
        public string Type => "Desktop";

        public string Model => Environment.MachineName;

        /// <summary>
        /// Only the major part of the OS version, e.g. 10 for 10.0.19045.
        /// </summary>
        public int Version => Environment.OSVersion.Version.Major;

        public float Scale => 1f;

        public bool HasCamera => false;

        public string BaseOS => RuntimeInformation.OSDescription;

        public string Codename => RuntimeInformation.OSArchitecture.ToString();

        public string DeviceS => RuntimeInformation.RuntimeIdentifier;
    }
}
