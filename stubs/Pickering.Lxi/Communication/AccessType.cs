// Stand-in for the card communication library: card access types.
namespace Pickering.Lxi.Communication
{
    /// <summary>
    /// Ways a card can be opened.
    /// </summary>
    public enum AccessType
    {
        Multiuser,
        Exclusive,
        SharedExclusive
    }
}
