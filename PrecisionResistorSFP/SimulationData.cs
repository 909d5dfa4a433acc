/*
 * Maps a simulated-card XML document for XmlSerializer. The root element holds a list of channel
 * elements, each giving a minimum resistance, a maximum resistance and a resolution as attributes.
 * It also holds one element that carries a switch count.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PrecisionResistorSFP
{
    [XmlRoot("simulation", Namespace = "www.pickeringswitch.com/soft-front-panel/supported-cards/card-simulation")]
    public class SimulationData
    {
        [XmlArray("channels")]
        [XmlArrayItem("channel")]
        public List<Channel> Channels { get; set; }

        /// <summary>
        /// If the switch_channel element is absent, deserialization leaves this property null.
        /// </summary>
        [XmlElement("switch_channel")]
        public SwitchChannel SwitchChannel { get; set; }
    }

    [XmlType]
    public class SwitchChannel
    {
        [XmlAttribute("switch_count")]
        public int SwitchCount { get; set; }
    }

    [XmlType]
    public class Channel
    {
        [XmlAttribute("min_resistance")]
        public double MinimumResistance { get; set; }

        [XmlAttribute("max_resistance")]
        public double MaximumResistance { get; set; }

        [XmlAttribute("resolution")]
        public double Resolution { get; set; }
    }
}
