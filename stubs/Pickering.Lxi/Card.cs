// Stand-in for the card communication library: a card of the chassis and its open state.
using Pickering.Lxi.Communication;

namespace Pickering.Lxi
{
    /// <summary>
    /// A card of a chassis.
    /// </summary>
    public abstract class Card
    {
        private bool open;

        public AccessType AccessType { get; private set; }

        public void Open(AccessType accessType)
        {
            AccessType = accessType;
            open = true;
        }

        public bool IsOpen()
        {
            return open;
        }

        public void Close()
        {
            open = false;
        }
    }
}
