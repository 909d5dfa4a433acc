// Stand-in for the card communication library: the manager of PXI/LXI (Piplx) cards.
namespace Pickering.Lxi.Piplx
{
    /// <summary>
    /// Device manager of Piplx cards.
    /// </summary>
    public class PiplxManager : DeviceManager
    {
    }
}
