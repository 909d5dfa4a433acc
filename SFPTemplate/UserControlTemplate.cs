using System;
using Microsoft.Win32;
using System.Windows.Controls;

namespace SFPTemplate
{
    /// <summary>
    /// The order differs from SFPModeIndex (0 Demo, 1 PXI, 2 LXI), so that index cannot be cast to
    /// this enum directly.
    /// </summary>
    public enum SFPMode 
    {
        PXI,
        LXI,
        Simulation
    }

    public interface UserControlTemplate
    {
        Type DeviceManagerType { get; }
        /// <summary>
        /// Every out value must be assigned before the method returns, even if the card gives no
        /// data for it.
        /// </summary>
        void CardBaseInfoRequest(Object card, out string cardRepresentation, out string model, out string bus, out string slot); //for info panel
        void CardOpened(SFPMode sfpMode, Object openedCard, SupportedCardInfo supportedCardInfo, string baseModel, string subModel, out string title);
        void CardClosing();
        //the name of file in help chm to display
        string HelpFileName { get; }
        //the type of simulation data
        Type SimulationDataType { get; }
        Type StateDataType { get; }
        //real-time data to display in info panel. you can use following format: "'first data name: 'user data^new line.'user data^'second data name: 'user data^new line."
        string CardStatusRequest();

        //It's not mandatory. However, if you mean that your panel will save/load state then it's mandatory.
        //return serializable object that holds state (any class, basic serialization will be applied)
        Object SaveState(SaveFileDialog saveStateDialog);
        void LoadState(Object state);

        void UpdateSFPState();
        void ResetState();
    }
}
