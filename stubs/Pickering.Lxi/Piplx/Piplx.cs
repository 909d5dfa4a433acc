// Stand-in for the card communication library: Piplx switch cards held in memory, and their manager.
using System.Collections.Generic;

namespace Pickering.Lxi.Piplx
{
    /// <summary>
    /// Piplx cards and their device manager.
    /// </summary>
    public static class Piplx
    {
        /// <summary>
        /// Device manager of Piplx cards.
        /// </summary>
        public class PiplxManager : DeviceManager
        {
        }

        /// <summary>
        /// A Piplx card with its subunits.
        /// </summary>
        public class PiplxCard : Card
        {
            internal PiplxCard(PiplxCardInfo info, IList<Subunit> subunits)
            {
                Info = info;
                OutputSubunits = subunits;
            }

            public PiplxCardInfo Info { get; private set; }

            public IList<Subunit> OutputSubunits { get; private set; }

            /// <summary>
            /// All subunits of the card; the stand-in's cards have output subunits only.
            /// </summary>
            public IEnumerable<Subunit> Subunits
            {
                get { return OutputSubunits; }
            }

            /// <summary>
            /// Puts every subunit to its power-on state.
            /// </summary>
            public void ClearCard()
            {
                foreach (Subunit subunit in OutputSubunits)
                {
                    subunit.PowerOn();
                }
            }
        }
    }

    /// <summary>
    /// Identification of a Piplx card.
    /// </summary>
    public class PiplxCardInfo
    {
        internal PiplxCardInfo(string typeCode, int bus, int device, int serialNumber)
        {
            TypeCode = typeCode;
            Bus = bus;
            Device = device;
            SerialNumber = serialNumber;
        }

        public string TypeCode { get; private set; }

        public int Bus { get; private set; }

        public int Device { get; private set; }

        public int SerialNumber { get; private set; }

        /// <summary>
        /// The card's diagnostic text.
        /// </summary>
        public string Diagnostic()
        {
            // This stub returns fixed text; the library reads the diagnostic from the card.
            return "No faults found on " + TypeCode + " (serial number " + SerialNumber + ").";
        }
    }
}
