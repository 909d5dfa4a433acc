/*
 * Holds a card's panel state in a form XmlSerializer can write and read back. It records the
 * model, the channel to calibrate and the voltage reference choice. It also keeps one list entry
 * per resistor channel and one per switch, and each entry carries a single attribute value.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PrecisionResistorSFP
{
    [XmlRoot(Namespace = "www.pickeringswitch.com/soft-front-panel/card-state")]
    public class State
    {
        /// <summary>
        /// Both lists start empty, so a new State can be filled or serialized without null checks.
        /// </summary>
        public State()
        {
            Channels = new List<ChannelState>();
            SwitchChannelStates = new List<SwitchChannelState>();
        }

        [XmlElement]
        public string Model { get; set; }

        [XmlElement]
        public int ChannelToCalibrate { get; set; }

        [XmlElement]
        public PrecisionResistor.VoltageReferenceEnum VoltageReference { get; set; }

        [XmlArray]
        [XmlArrayItem]
        public List<ChannelState> Channels { get; set; }

        [XmlArray]
        [XmlArrayItem]
        public List<SwitchChannelState> SwitchChannelStates { get; set; }
    }

    [XmlType]
    public class ChannelState
    {
        [XmlAttribute]
        public double CurrentResistance { get; set; }
    }

    [XmlType]
    public class SwitchChannelState
    {
        [XmlAttribute]
        public bool SwitchedOn { get; set; }
    }
}
