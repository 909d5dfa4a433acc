// Stand-in for the card communication library: LXI discovery, answered by the chassis of this machine.
using System.Collections.Generic;

namespace Pickering.Lxi.Communication
{
    /// <summary>
    /// An LXI device that answered a discovery broadcast.
    /// </summary>
    public class LxiDevice
    {
        public string Address { get; set; }

        public string Description { get; set; }
    }

    /// <summary>
    /// Searches the network for LXI devices.
    /// </summary>
    public static class LxiDiscovery
    {
        /// <summary>
        /// Broadcasts an echo request and returns the devices that answered within the timeout.
        /// The stand-in has no network: only the chassis of this machine answers, at localhost.
        /// </summary>
        public static IList<LxiDevice> Search(string broadcastAddress, int broadcastEchoPort, int timeout)
        {
            // This stub ignores all three arguments; the library broadcasts with them.
            return new List<LxiDevice> { new LxiDevice { Address = "localhost", Description = Chassis.Description } };
        }
    }
}
