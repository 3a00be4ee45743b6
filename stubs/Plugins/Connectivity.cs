// Stand-in for the package Xam.Plugin.Connectivity (namespaces Plugin.Connectivity and
// Plugin.Connectivity.Abstractions). It is not the real package: it holds only what the app calls,
// and reports the network state of the machine it runs on.

using System.Net.NetworkInformation;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    /// <summary>
    /// The device's network state.
    /// </summary>
    public interface IConnectivity
    {
        /// <summary>
        /// True when a network connection is available.
        /// </summary>
        bool IsConnected { get; }
    }
}

namespace Plugin.Connectivity
{
    /// <summary>
    /// Entry point of the connectivity plugin.
    /// </summary>
    public static class CrossConnectivity
    {
        private static readonly IConnectivity _current = new MachineConnectivity();

        public static IConnectivity Current => _current;
    }

    /// <summary>
    /// Asks the operating system at each read whether any network interface is up.
    /// </summary>
    internal sealed class MachineConnectivity : IConnectivity
    {
        public bool IsConnected
        {
            get
            {
                try
                {
                    return NetworkInterface.GetIsNetworkAvailable();
                }
                catch ( NetworkInformationException )
                {
                    // The state cannot be read on this system: treated as offline.
                    return false;
                }
            }
        }
    }
}
