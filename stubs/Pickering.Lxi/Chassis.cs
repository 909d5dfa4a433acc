// Stand-in for the card hardware: the chassis of this machine, with the cards it holds kept in memory.
using System.Collections.Generic;
using Pickering.Lxi.Piplx;
using PiplxCard = Pickering.Lxi.Piplx.Piplx.PiplxCard;

namespace Pickering.Lxi
{
    /// <summary>
    /// The one chassis of this machine, reached over PXI or, at a loopback address, over LXI.
    /// </summary>
    internal static class Chassis
    {
        internal const string Description = "Pickering chassis stand-in (in-memory)";

        /// <summary>
        /// The cards of the chassis; they keep their state for as long as the program runs.
        /// </summary>
        internal static readonly List<Card> Cards = new List<Card>
        {
            new PiplxCard(new PiplxCardInfo("60-001", 3, 10, 100001), new List<Subunit>
            {
                new PrecisionResistorSubunit(1, 1000, 0.125),
                new PrecisionResistorSubunit(1, 1000, 0.125),
                new PrecisionResistorSubunit(1, 1000, 0.125),
                new MultiplexerSubunit(4, 1),
                new MultiplexerSubunit(9, 0),
                new SwitchSubunit(8)
            }),
            new PiplxCard(new PiplxCardInfo("60-002", 3, 11, 100002), new List<Subunit>
            {
                new PrecisionResistorSubunit(10, 10000, 1),
                new PrecisionResistorSubunit(10, 10000, 1)
            })
        };
    }
}
