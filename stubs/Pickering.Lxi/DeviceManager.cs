// Stand-in for the card communication library: the manager that connects to a chassis and lists its cards.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Pickering.Lxi.Communication;

namespace Pickering.Lxi
{
    /// <summary>
    /// Connects to the chassis of this machine (PXI) or to an LXI chassis by its address.
    /// </summary>
    public abstract class DeviceManager
    {
        private readonly List<Card> cards = new List<Card>();

        protected DeviceManager()
        {
            LxiManagement = new LxiManagement();
        }

        public bool Connected { get; private set; }

        public IList<Card> Cards
        {
            get { return cards; }
        }

        public int CardsCount
        {
            get { return cards.Count; }
        }

        public LxiManagement LxiManagement { get; private set; }

        /// <summary>
        /// Connects to the chassis: an empty address means the PXI chassis of this machine, otherwise the LXI chassis
        /// at that address, which answers only where the address names this machine.
        /// </summary>
        public void Connect(string address, int port)
        {
            // This stub ignores the port, which the library uses to reach the LXI chassis.
            if (!string.IsNullOrEmpty(address) && !NamesThisMachine(address))
            {
                throw new Exception("No LXI device answered at " + address + ".");
            }
            cards.Clear();
            cards.AddRange(Chassis.Cards);
            Connected = true;
        }

        public void Disconnect()
        {
            cards.Clear();
            Connected = false;
        }

        private static bool NamesThisMachine(string address)
        {
            try
            {
                IPAddress ip;
                IPAddress[] addresses = IPAddress.TryParse(address, out ip) ? new[] { ip } : Dns.GetHostAddresses(address);
                return addresses.Length > 0 && addresses.All(IPAddress.IsLoopback);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Management of LXI cards.
    /// </summary>
    public class LxiManagement
    {
        /// <summary>
        /// Changes the access type of an open card.
        /// </summary>
        public void ChangeCardAccess(Card card, AccessType accessType)
        {
            if (!card.IsOpen())
            {
                throw new InvalidOperationException("The card is not open.");
            }
            card.Open(accessType);
        }
    }
}
