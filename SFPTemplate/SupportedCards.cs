/*
 * Maps an XML list of cards in a fixed namespace onto objects through XmlSerializer, with each
 * card element becoming one SupportedCardInfo.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace SFPTemplate
{
    /// <summary>
    /// List of supported cards.
    /// </summary>
    [XmlRoot("supported_cards", Namespace = "www.pickeringswitch.com/soft-front-panel/supported-cards")]
    public class SupportedCards
    {
        /// <summary>
        /// Each repeated card element is added straight to this list, with no wrapping element
        /// around them.
        /// </summary>
        [XmlElement("card")]
        public List<SupportedCardInfo> Cards { get; set; }
    }

    [XmlType]
    public class SupportedCardInfo
    {
        /// <summary>
        /// The model is read from an attribute on the card element, not from a child element.
        /// </summary>
        [XmlAttribute("model")]
        public string FullModel { get; set; }

        [XmlElement("description")]
        public string Description { get; set; }

        //subunit number of card from which need read Calibration Reference Input Voltage.
        [XmlElement("referenceSubunitPosition")]
        public int? ReferenceSubunitPosition { get; set; }

        /// <summary>
        /// Nullable, so a missing element stays null instead of becoming zero.
        /// </summary>
        [XmlElement("calibrationSubunitPosition")]
        public int? CalibrationSubunitPosition { get; set; }

        [XmlElement("knobMajorTicksCount")]
        public int? KnobMajorTicksCount { get; set; }

        //simulation opts
        [XmlIgnore]
        public object Simulation { get; set; }
    }
}
