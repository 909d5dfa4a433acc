/*
 * Checks the shipped SupportedCards.xml by reading it twice. First the whole file is deserialized
 * into SupportedCards, which fixes the card order and subunit positions. Then it is loaded as a
 * raw XmlDocument, and the last child of each card element is deserialized as SimulationData to
 * check that card's channels.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using PrecisionResistorSFP;
using SFPTemplate;
using Xunit;

namespace SoftFrontPanel.Tests
{
    /// <summary>
    /// The shipped SupportedCards.xml, read as the host reads it at start and when it opens a card.
    /// </summary>
    public class SupportedCardsFileTests
    {
        private static readonly string FileName = Path.Combine(AppContext.BaseDirectory, "SupportedCards.xml");

        [Fact]
        public void EachCardReadsWithItsDescriptionAndSimulation()
        {
            SupportedCards supportedCards;
            using (TextReader sr = new StreamReader(FileName))
                supportedCards = (SupportedCards)(new XmlSerializer(typeof(SupportedCards)).Deserialize(sr));

            Assert.Equal(new[] { "60-001-001", "60-001-002", "60-002-001" }, supportedCards.Cards.Select(card => card.FullModel));
            Assert.All(supportedCards.Cards, card => Assert.False(string.IsNullOrEmpty(card.Description)));
            // Positions follow the model order above, so only the third card, 60-002-001, has no
            // reference position.
            Assert.Equal(new int?[] { 4, 4, null }, supportedCards.Cards.Select(card => card.ReferenceSubunitPosition));
            Assert.Equal(new int?[] { 5, null, null }, supportedCards.Cards.Select(card => card.CalibrationSubunitPosition));

            XmlDocument doc = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities.
            doc.XmlResolver = null;
            doc.Load(FileName);
            XmlNodeList nodeList = doc.GetElementsByTagName("card");
            Assert.Equal(supportedCards.Cards.Count, nodeList.Count);

            foreach (XmlNode node in nodeList)
            {
                // Expects the model as the first attribute; Single throws if a model matches no
                // card or is duplicated.
                SupportedCardInfo supportedCard = supportedCards.Cards.Single(card => card.FullModel == node.Attributes[0].InnerText);
                // Expects the simulation data to be the last child of each card element.
                string openedCardData = node.ChildNodes[node.ChildNodes.Count - 1].OuterXml;
                SimulationData simulation;
                using (TextReader tr = new StringReader(openedCardData))
                    simulation = (SimulationData)new XmlSerializer(typeof(SimulationData)).Deserialize(tr);

                Assert.Equal(supportedCard.FullModel.StartsWith("60-001") ? 3 : 2, simulation.Channels.Count);
                Assert.All(simulation.Channels, channel => Assert.True(channel.MinimumResistance > 0 && channel.MaximumResistance > channel.MinimumResistance && channel.Resolution > 0));
                // The null-conditional yields null when there is no switch channel, which is what
                // non-60-001 cards expect.
                Assert.Equal(supportedCard.FullModel.StartsWith("60-001") ? 8 : (int?)null, simulation.SwitchChannel?.SwitchCount);
            }
        }
    }
}
