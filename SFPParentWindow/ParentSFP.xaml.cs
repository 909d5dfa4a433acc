/*
 * Hosts a plug-in panel in a WPF window and manages the card connection behind it. The constructor
 * loads every dll beside the executable and creates the first concrete UserControlTemplate subtype
 * it finds, reads the supported-card list from an XML file, and places the panel in row 3 of the
 * main grid. The user then picks Simulation, PXI or LXI, searches for cards and opens one. The
 * open step matches the selection to a device, opens it with the chosen access type, deserializes
 * that card's simulation data and passes everything to the panel through CardOpened; closing
 * reverses this. The manager, card, model lookup tables and last valid access type are shared by
 * all handlers, EnableDisableControls sets the controls for each phase, and a timer lets the panel
 * poll the card in LXI multiuser mode.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Controls;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Specialized;
using SFPTemplate;
using Pickering.Lxi;
using Pickering.Lxi.Communication;
using System.Timers;
using System.ComponentModel;
using System.Windows.Input;

namespace SFPParentWindow
{
    public partial class ParentSFP : Window
    {
        #region SFP content load collected from compatible library.

        /// <summary>
        /// The plug-in panel created by reflection in the constructor. Every file, state, status
        /// and monitor action is passed to it, and it also supplies the Type objects for the device
        /// manager, simulation data and saved state.
        /// </summary>
        private SFPTemplate.UserControlTemplate SFPContent;

        #endregion

        #region Information about available cards

        /// <summary>
        /// Replaced by the instance deserialized from the XML file in the constructor; the initial
        /// empty object only matters if that step is never reached.
        /// </summary>
        private SupportedCards supportedCards = new SupportedCards();
        
        #endregion

        #region Card and connection state

        /// <summary>
        /// Current mode, set only in deviceCheck_Click. It decides whether a search talks to
        /// hardware, which address Connect gets, and which closed-state layout is applied.
        /// </summary>
        private SFPMode sfpMode;
        /// <summary>
        /// Maps each trimmed model string reported by a found card to the supported full models
        /// that contain it. It is rebuilt on each search, and openCard_Click reads it to pick or
        /// ask for the exact full model.
        /// </summary>
        private Dictionary<string, List<string>> cardModelsWithFullModels;
        /// <summary>
        /// Full model of the card being opened or already open. It is cleared on each search and on
        /// close, and cardInfo_Click treats an empty value as no model.
        /// </summary>
        private string cardFullModel;
        /// <summary>
        /// Backing list of the selectCard combo box, bound in the constructor. Clearing or adding
        /// items here updates the combo directly.
        /// </summary>
        private ObservableCollection<string> availableCards;
        /// <summary>
        /// For each entry in availableCards, the index of that card in manager.Cards. It is needed
        /// because unsupported cards are left out of the combo, so combo positions and manager
        /// positions can differ.
        /// </summary>
        private List<int> indexesOfAvailableCards;
        /// <summary>
        /// Created from SFPContent.DeviceManagerType. releaseCardManager sets it to null, and both
        /// search and open recreate it when it is null.
        /// </summary>
        private DeviceManager manager;
        /// <summary>
        /// The opened hardware card. It is assigned only in the non-simulation branch of
        /// openCard_Click and reset to null in closeCard_Click.
        /// </summary>
        private Card card;
        /// <summary>
        /// Filled in search order with the bus and slot that CardBaseInfoRequest reports for every
        /// card found, including unsupported ones.
        /// </summary>
        private StringCollection foundCardsBuses;
        private StringCollection foundCardsSlots;
        /// <summary>
        /// Polling timer for LXI multiuser monitoring. It is created disabled with the saved
        /// MonitorDelay in milliseconds and switched on and off through MultiuserMonitorState.
        /// </summary>
        private System.Timers.Timer multiuserMonitorTimer;
        /// <summary>
        /// Access type that the open card is known to have. It is set after a successful open or
        /// access change, compared in exclusivity_SelectionChanged and restored when an access
        /// change fails.
        /// </summary>
        private AccessType lastValidAccessType;

        #endregion

        /// <summary>
        /// Each failure before InitializeComponent shows a message, closes the window and returns
        /// early. For that reason the UI setup below only runs once both the plug-in and the card
        /// list have loaded.
        /// </summary>
        public ParentSFP()
        {
            // Show(true, true) makes the splash close by itself once the application has loaded
            // and keeps it topmost until then.
            SplashScreen LogoSplash = new SplashScreen("Images/LogoSplash.png");
            LogoSplash.Show(true, true);

            try
            {
                // collecting dll files from execution path.
                foreach (string dllFile in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                {
                    // foreach file found loading into assembly (even the parent dll, it results no harm and no crash)
                    // and iterate over all available types; a file that can't be loaded (native or broken dll) is skipped
                    Type[] types;
                    // Both the load and GetTypes can throw, for example a BadImageFormatException
                    // for a native dll or a ReflectionTypeLoadException. Either one just moves on
                    // to the next file.
                    try
                    {
                        types = Assembly.UnsafeLoadFrom(dllFile).GetTypes();
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    // The first type that qualifies wins. The break below leaves this file's type
                    // loop, and the check after the loop leaves the file loop.
                    foreach (Type item in types)
                    {
                        // checking if concrete type and if inteherited from UserControlTemplate class type
                        if (!item.IsInterface && !item.IsAbstract && typeof(UserControlTemplate).IsAssignableFrom(item))
                        {
                            // Creating instance. Implements Activator.CreateInstance(type) because needed a cast from 
                            // object to UserControlTemplate type
                            SFPContent = (UserControlTemplate)System.Activator.CreateInstance(item);
                            break;
                        }
                    }
                    // exits from nest loops if characteristics requirements satisfied.
                    if (SFPContent != null)
                        break;
                }
                // Raise exception if SFPContent is a null reference.
                if (SFPContent == null)
                {
                    // The surrounding catch handles this exception the same way as any loading
                    // failure: it shows a message and closes the window.
                    throw new Exception("Can't find DLL of supported type in " + AppDomain.CurrentDomain.BaseDirectory + @" .");
                }
            }
            catch(Exception ex)
            {
                // pop window to show critical error
                MessageBox.Show(@"Error at loading library for SFP content." 
                    + Environment.NewLine + Environment.NewLine + ex.Message, ex.GetType().ToString(), MessageBoxButton.OK,
                    MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                // close the unusable window, the last one, which ends the application, and exit from constructor
                Close();
                return;
            }

            // check if XML file exists and forward exception to parent constructor
            try
            {
                // Deserialize text of resource file to C# object
                using (TextReader sr = new StreamReader(Properties.Resources.SupportedCardsFileName))
                    supportedCards = (SupportedCards)(new XmlSerializer(typeof(SupportedCards)).Deserialize(sr));
            }
            catch(Exception ex)
            {
                // pop window to show critical error
                MessageBox.Show(@"Error at XML Parsinng." 
                    + Environment.NewLine + Environment.NewLine + ex.Message, ex.GetType().ToString(), MessageBoxButton.OK,
                    MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                // close the unusable window, the last one, which ends the application, and exit from constructor
                Close();
                return;
            }

            //Main SFP parent window UI initialization
            InitializeComponent();
            ((UserControl)SFPContent).IsEnabled = false;
            // The panel must be added after InitializeComponent, because mainGrid exists only from
            // that point. It starts disabled until a card is opened.
            Grid.SetRow((UserControl)SFPContent, 3);
            mainGrid.Children.Add((UserControl)SFPContent);

            // This first manager is used by the first search unless a mode change releases it
            // beforehand.
            manager = (DeviceManager)Activator.CreateInstance(SFPContent.DeviceManagerType);
            cardModelsWithFullModels = new Dictionary<string, List<string>>();
            availableCards = new ObservableCollection<string>();
            indexesOfAvailableCards = new List<int>();
            foundCardsBuses = new StringCollection();
            foundCardsSlots = new StringCollection();
            // The timer raises Elapsed on a thread-pool thread, so the handler attached here has
            // to marshal to the UI dispatcher before it touches the panel.
            multiuserMonitorTimer = new System.Timers.Timer(Properties.Settings.Default.MonitorDelay);
            multiuserMonitorTimer.Elapsed += callUpdateCardState;

            // fixing available cards
            selectCard.ItemsSource = availableCards;
            // The combo items are the enum names with underscores shown as spaces, in declaration
            // order. As a result a combo index equals the AccessType value, so Forced_exclusive is
            // index 2. The code relies on this wherever it casts between SelectedIndex and
            // AccessType.
            exclusivity.ItemsSource = from item in Enum.GetNames(typeof(AccessType))
                                      select item.Replace('_', ' ');
            // fixing SFP mode.
            switch (Properties.Settings.Default.SFPModeIndex)
            {
                // Index 0 means Simulation, 1 PXI and 2 LXI, the same encoding openCard_Click
                // saves. Checking a button here is expected to raise deviceCheck_Click, which
                // applies the mode.
                case 0:
                    demoCheck.IsChecked = true;
                    break;

                case 1:
                    PXICheck.IsChecked = true;
                    break;

                case 2:
                    LXICheck.IsChecked = true;
                    break;
            }

            // Presenting plugged SFP app version at toolstrip.
            versionSFP.Content = "Version: " + Assembly.GetAssembly(SFPContent.GetType()).GetName().Version.ToString();

            // print log message for parent constructed
            logger.TraceEvent(TraceEventType.Information, 00, @"Constructor passed");
        }

        #region PXI / LXI / Simulation control actions

        /// <summary>
        /// Handles a mode change by checking which of the three mode buttons is now checked. Every
        /// branch first drops the current manager connection, so nothing from the old mode stays
        /// connected.
        /// </summary>
        private void deviceCheck_Click(object sender, RoutedEventArgs e)
        {
            // PXI needs no address, so the access type is forced to Forced exclusive and a search
            // starts at once.
            if (PXICheck.IsChecked == true)
            {
                releaseCardManager();
                logger.TraceEvent(TraceEventType.Information, 00, @"Mode changed to PXI.");

                manuallyIP.Text = string.Empty;
                sfpMode = SFPMode.PXI;
                exclusivity.SelectedIndex = (int)AccessType.Forced_exclusive;
                EnableDisableControls(SFPAction.PxiSelected);
                searchCards_Click(sender, null);
            }
            else if (LXICheck.IsChecked == true)
            {
                // LXI restores the last saved access index and IP address, but does not search
                // until an address is confirmed.
                releaseCardManager();
                logger.TraceEvent(TraceEventType.Information, 00, @"Mode changed to LXI.");

                sfpMode = SFPMode.LXI;
                exclusivity.SelectedIndex = Properties.Settings.Default.LXIAccessTypeDefaultIndex;
                manuallyIP.Text = Properties.Settings.Default.IPAddress;
                EnableDisableControls(SFPAction.LxiSelected);
            }
            else if (demoCheck.IsChecked == true)
            {
                // Simulation needs no hardware. The combo is filled straight from the
                // supported-card list, with each entry written as "<FullModel> [Demo]".
                releaseCardManager();
                logger.TraceEvent(TraceEventType.Information, 00, @"Mode changed to Simulation.");

                manuallyIP.Text = string.Empty;
                sfpMode = SFPMode.Simulation;
                exclusivity.SelectedIndex = (int)AccessType.Forced_exclusive;
                EnableDisableControls(SFPAction.SimulationSelected);
                // EnableDisableControls has already cleared the list; clearing it again here keeps
                // this branch correct if that method changes.
                availableCards.Clear();
                for (int j = 0; j < supportedCards.Cards.Count; j++)
                {
                    logger.TraceEvent(TraceEventType.Verbose, 00, @"availableCards variable adding new item.");
                    availableCards.Add(string.Format("{0} {1}", supportedCards.Cards[j].FullModel, @"[Demo]"));
                }
                // The first demo card is preselected, which puts a value in selectCard.Text for
                // openCard_Click to parse.
                if (selectCard.Items.Count > 0)
                {
                    selectCard.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Opens the LXI discovery dialog. If the user confirms, the dialog's address goes into the
        /// IP box and a search runs against it; on cancel nothing changes.
        /// </summary>
        private void searchLXI_Click(object sender, RoutedEventArgs e)
        {
            logger.TraceEvent(TraceEventType.Information, 00, @"Search LXI event called.");

            this.Cursor = Cursors.Wait;
            SearchLxi searchLxi = new SearchLxi(this.Icon);
            if (searchLxi.ShowDialog() == true)
            {
                manuallyIP.Text = searchLxi.IPStr;
                searchCards_Click(sender, null);
            }
            searchLxi.Close();
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Rebuilds all per-search state from scratch, then lists only the found cards whose model
        /// matches a supported full model. It is also called with a null event argument from mode
        /// changes, the LXI dialog and the Enter key.
        /// </summary>
        private void searchCards_Click(object sender, RoutedEventArgs e)
        {
            logger.TraceEvent(TraceEventType.Information, 00, @"Search cards event called.");

            this.Cursor = Cursors.Wait;
            foundCardsBuses.Clear();
            foundCardsSlots.Clear();
            availableCards.Clear();
            indexesOfAvailableCards.Clear();
            cardModelsWithFullModels.Clear();
            cardFullModel = string.Empty;

            string full, model, bus, slot;
            try
            {
                // In Simulation no enumeration takes place. The lists were just cleared, so the
                // count is zero and the "No cards found" message appears.
                if( sfpMode != SFPMode.Simulation)
                {
                    if (manager == null)
                        manager = (DeviceManager)Activator.CreateInstance(SFPContent.DeviceManagerType);
                    // An existing connection is dropped first so that Connect always starts again
                    // with the current address. LXI passes the IP text and PXI passes an empty
                    // string, both with the saved echo port.
                    if (manager.Connected)
                        manager.Disconnect();
                    manager.Connect((sfpMode == SFPMode.LXI) ? manuallyIP.Text : string.Empty, Properties.Settings.Default.DirectEchoPort);
                    for (int i = 0; i < manager.CardsCount; i++)
                    {
                        // The plug-in pulls the display string, model, bus and slot out of each
                        // card the manager reports.
                        SFPContent.CardBaseInfoRequest(manager.Cards[i],out full, out model, out bus, out slot);
                        logger.TraceEvent(TraceEventType.Verbose, 00, @"Found card " + full + @" CardBaseInfoRequest-ed.");

                        // Bus and slot are recorded for every found card, whether or not it is
                        // supported.
                        foundCardsBuses.Add(bus);
                        foundCardsSlots.Add(slot);
                        // remove spaces from start and end of string.
                        model = model.Trim();

                        // if not found model twin dictionary initialize new model entry with new List<full model>.
                        if (!cardModelsWithFullModels.ContainsKey(model))
                        {
                            // initialize new model key and new (empty) list value.
                            cardModelsWithFullModels.Add(model, new List<string>());
                            // iterating throw all available supportedCards types and test if model in accessible.
                            for (int j = 0; j < supportedCards.Cards.Count; j++)
                            {
                                // if dll contain this model keyword, then place to matched list.
                                if (supportedCards.Cards[j].FullModel.Contains(model) == true)
                                {
                                    // Matching is by substring, so one model can map to several
                                    // full models. For example, model "A1" against supported full
                                    // models "A1-01" and "A1-02" builds the list ["A1-01",
                                    // "A1-02"], and opening then asks which one to use.
                                    cardModelsWithFullModels[model].Add(supportedCards.Cards[j].FullModel);
                                }
                            }
                        }
                        // matched directory entry exists so all cards with supported model will shown.
                        if (cardModelsWithFullModels[model].Count > 0)
                        {
                            // Together these two lines keep the combo entry and its manager index
                            // in step. For example, if manager cards 0, 1 and 2 are found and card
                            // 1 is unsupported, the combo holds two entries and the indexes are
                            // [0, 2].
                            availableCards.Add(full);
                            indexesOfAvailableCards.Add(i);
                        }
                    }
                }
                // When nothing is found, the controls keep the layout of the mode-selected state,
                // with open disabled.
                if (availableCards.Count == 0)
                {
                    MessageBox.Show(@"No cards found", this.Title, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    // Preselecting the first entry gives openCard_Click a valid SelectedIndex and
                    // Text.
                    selectCard.SelectedIndex = 0;
                    txtbxStatus.Text = selectCard.Items.Count.ToString() + @" cards found";

                    // if pxi card found, enable open button.
                    if (sfpMode == SFPMode.PXI)
                    {
                        EnableDisableControls(SFPAction.FindPxiCard);
                    }
                    else
                    {
                        EnableDisableControls(SFPAction.FindLxiCard);
                    }
                }
            }
            catch (Exception ex)
            {
                // pop window to show critical error
                MessageBox.Show(ex.Message, ex.GetType().ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                // release manager in case of error to avoid double open
                releaseCardManager();
            }
            finally
            {
                this.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Opens the selected card. It resolves the full model, opens the device with the chosen
        /// access type where hardware is involved, loads that card's simulation data from the XML
        /// file and hands all of it to the plug-in. It finishes by requesting the card status and
        /// saving the mode, address and access choices. Any failure calls closeCard_Click, which
        /// returns the UI to its closed layout.
        /// </summary>
        private void openCard_Click(object sender, RoutedEventArgs e)
        {
            logger.TraceEvent(TraceEventType.Information, 00, @"Open card event called.");

            this.Cursor = Cursors.Wait;

            ((UserControl)SFPContent).IsEnabled = true;
            // The panel has already been enabled above, so the error paths rely on closeCard_Click
            // to disable it again.
            try
            {
                // remove other part of card model string (i.e. 5921 [full model: 5921-011-205-805])
                string _cardModel = selectCard.Text.Trim().Split(' ')[0].Trim();
                // there is more precise model found so let user to choose real one.
                if (sfpMode == SFPMode.Simulation)
                {
                    // add only [Demo] string saved to avoid index out of bounds exception
                    cardFullModel = _cardModel;
                    EnableDisableControls(SFPAction.CardOpenned);
                }
                else
                {
                    // The key must be present in the dictionary; a token that was never added as a
                    // model throws KeyNotFoundException, which is handled by the outer catch.
                    switch (cardModelsWithFullModels[_cardModel].Count)
                    {
                        case 1:
                            // fixed only one full model, no need more to specify.
                            cardFullModel = cardModelsWithFullModels[_cardModel][0];
                            break;

                        case 0:
                            // never will called, because if card model in dictionary exists at least one supported full model.
                            break;

                        // With two or more candidates the user chooses one. Whatever
                        // SelectedCardModel returns after the dialog closes becomes the full
                        // model.
                        default:
                            // need to open dialog to let user specify exactly card sub model
                            SpecifyCardSubModel window = new SpecifyCardSubModel(cardModelsWithFullModels[_cardModel], this.Icon);
                            window.ShowDialog();
                            // tagged model determined from user using combo box. It also not empty because combo box can't return
                            // empty value.
                            cardFullModel = window.SelectedCardModel;
                            window.Close();
                            break;
                    }


                    // The manager may have been released since the search, for example after an
                    // earlier close, so it is recreated and reconnected here as needed.
                    if (manager == null)
                        manager = (DeviceManager)Activator.CreateInstance(SFPContent.DeviceManagerType);
                    if (!manager.Connected)
                        manager.Connect((sfpMode == SFPMode.LXI) ? manuallyIP.Text : string.Empty, Properties.Settings.Default.DirectEchoPort);
                    if (manager.CardsCount > selectCard.SelectedIndex)
                    {
                        // The combo position is translated through indexesOfAvailableCards. With
                        // the indexes [0, 2], choosing the second entry opens manager.Cards[2].
                        card = manager.Cards[indexesOfAvailableCards[selectCard.SelectedIndex]];

                        // The local access names map onto the library's values. Forced exclusive
                        // becomes SharedExclusive.
                        switch ((AccessType)Enum.Parse(typeof(AccessType), ((string)exclusivity.SelectedItem).Replace(' ', '_')))
                        {
                            case AccessType.Multiuser:
                                card.Open(Pickering.Lxi.Communication.AccessType.Multiuser);
                                break;
                            case AccessType.Exclusive:
                                card.Open(Pickering.Lxi.Communication.AccessType.Exclusive);
                                break;
                            case AccessType.Forced_exclusive:
                                card.Open(Pickering.Lxi.Communication.AccessType.SharedExclusive);
                                break;
                        }
                        EnableDisableControls(SFPAction.CardOpenned);

                        // multiuser monitor enabling
                        if (sfpMode == SFPMode.LXI && ((string)exclusivity.SelectedItem).Replace(' ', '_') == AccessType.Multiuser.ToString())
                        {
                            multiuserMonitorEnabling.IsEnabled = true;
                            monitorSettings.IsEnabled = true;
                            if (Properties.Settings.Default.MonitorIsEnabled == true)
                            {
                                // Setting the button to false and then true makes its Checked
                                // event fire even if it was already checked. That runs the
                                // MultiuserMonitorState setter, which starts or stops the timer to
                                // match the saved preference.
                                monitorOn.IsChecked = false;
                                monitorOn.IsChecked = true;
                            }
                            else
                            {
                                monitorOff.IsChecked = false;
                                monitorOff.IsChecked = true;
                            }
                        }
                    }
                }

                // n.b informations about simulated cards must be stored in \\card\simulation tag and about cards
                // in \\card tag of XML file , I mean this.cardFullModel variable must be found in region delimited by tags
                // <card> </card>, especially useful when device exists in multiple vendors.
                foreach (SupportedCardInfo supportedCard in supportedCards.Cards)
                {
                    // Reached for every mode. In Simulation the card is null here, because only
                    // the hardware branch assigns it.
                    if (supportedCard.FullModel == cardFullModel)
                    {
                        string openedCardData = null;

                        // Loading string (opening file and read it's content) from XML file. The XML file
                        // already checked for availability handling SupportedCards constructor
                        try
                        {
                            XmlDocument doc = new XmlDocument();
                            // With the resolver set to null, loading the file does not fetch
                            // external resources such as DTDs.
                            doc.XmlResolver = null;
                            doc.Load(Properties.Resources.SupportedCardsFileName);
                            XmlNodeList nodeList = doc.GetElementsByTagName("card");

                            foreach (XmlNode node in nodeList)
                            {
                                // A card element matches when its first attribute equals the full
                                // model. Its last child element is taken as the simulation data
                                // fragment.
                                if(node.Attributes[0].InnerText == supportedCard.FullModel)
                                {
                                    openedCardData = node.ChildNodes[node.ChildNodes.Count-1].OuterXml;
                                    break;
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            // pop window to show critical error
                            MessageBox.Show(@"Error at loading " + Properties.Resources.SupportedCardsFileName + @"." 
                                + Environment.NewLine + Environment.NewLine + ex.Message, ex.GetType().ToString(), MessageBoxButton.OK,
                                MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                            // manually close because all elements already set
                            closeCard_Click(null, null);
                            // Returning here still runs the outer finally, so the cursor is reset.
                            return;
                        }

                        try
                        {
                            // If no card element matched, openedCardData is still null. GetBytes
                            // then throws, and this catch closes the card. Otherwise the fragment
                            // is deserialized into the plug-in's simulation type and stored on the
                            // supported-card entry.
                            using (TextReader tr = new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(openedCardData))))
                                supportedCard.Simulation = new XmlSerializer(SFPContent.SimulationDataType).Deserialize(tr);
                        }
                        catch(Exception ex)
                        {
                            // pop window to show critical error
                            MessageBox.Show(@"Error at loading " + Properties.Resources.SupportedCardsFileName + @" when loading simulation for "
                                + supportedCard.FullModel + @" card." 
                                + Environment.NewLine + Environment.NewLine + ex.Message, ex.GetType().ToString(), MessageBoxButton.OK,
                                MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                            // manually close because all elements already set
                            closeCard_Click(null, null);
                            return;    
                        }

                        string title;
                        // The last argument is the full model with the base model cut off the
                        // front. For example, "A1-02" with base "A1" gives "-02". In Simulation
                        // the two are equal, so the result is an empty string. The plug-in
                        // supplies the window title.
                        SFPContent.CardOpened(sfpMode, card, supportedCard, _cardModel,
                            cardFullModel.Remove(0,_cardModel.Length), out title);
                        this.Title = title;
                        logger.TraceEvent(TraceEventType.Information, 00, @"Simulation data from opened card deserialized.");
                        break; // foreach break
                    }
                }

                // initial requesting the card state
                status_Click(null, null);
                // The initial status request runs just before this line. Recording the access type
                // that was actually applied lets later combo changes be compared with it.
                lastValidAccessType = (AccessType)Enum.Parse(typeof(AccessType),exclusivity.SelectedItem.ToString().Replace(' ','_'));

                if(sfpMode == SFPMode.LXI)
                {
                    // The LXI address and access index are saved only after a successful open, so
                    // later LXI sessions start with values that worked.
                    Properties.Settings.Default.LXIAccessTypeDefaultIndex = exclusivity.SelectedIndex;
                    Properties.Settings.Default.IPAddress = manuallyIP.Text;
                }
                // Uses the same 0/1/2 encoding as the constructor's switch, which restores the
                // mode at startup.
                Properties.Settings.Default.SFPModeIndex = (demoCheck.IsChecked == true) ? 0 : (PXICheck.IsChecked == true) ? 1 : 2;
                Properties.Settings.Default.Save();

            }
            catch (Exception ex)
            {
                // pop window to show critical error
                MessageBox.Show(ex.Message, ex.GetType().ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                // manually close because all elements already set
                closeCard_Click(null, null);
            }
            finally
            {
                this.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Shuts down the session in a fixed order. The plug-in is told first while the card is
        /// still open, then the card is closed, the manager is released, the controls are set for
        /// the current mode and the monitor timer is stopped. It also serves as the clean-up path
        /// for openCard_Click errors, which pass null arguments.
        /// </summary>
        private void closeCard_Click(object sender, RoutedEventArgs e)
        {
            logger.TraceEvent(TraceEventType.Information, 00, @"Close card event called.");

            try
            {
                SFPContent.CardClosing();

                cardFullModel = string.Empty;

                // The card is null in Simulation or when opening failed before a card was
                // assigned, so the card is closed only when it is set.
                if (card != null)
                {
                    card.Close();
                    card = null;
                }
                releaseCardManager();
                if (sfpMode == SFPMode.PXI)
                {
                    EnableDisableControls(SFPAction.CardPxiClosed);
                }
                else if (sfpMode == SFPMode.LXI)
                {
                    EnableDisableControls(SFPAction.CardLxiClosed);
                }
                else if (sfpMode == SFPMode.Simulation)
                {
                    EnableDisableControls(SFPAction.CardSimulationClosed);
                }


                // Stopping the timer here keeps monitor ticks from reaching the plug-in after its
                // card is gone.
                multiuserMonitorTimer.Enabled = false;
                txtbxStatus.Text = @"Disconnected";
                // Disable plugged SFP UI
                ((UserControl)SFPContent).IsEnabled = false;
            }
            catch (Exception ex)
            {
                // pop window to show critical error
                MessageBox.Show(ex.Message, ex.GetType().ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Disconnects the manager and swallows any error from doing so, then drops the reference
        /// in every case. The next search or open sees null and builds a new manager from
        /// DeviceManagerType.
        /// </summary>
        private void releaseCardManager()
        {
            if (manager != null)
            {
                try
                {
                    manager.Disconnect();
                }
                catch { }
                finally
                {
                    // lost reference of the card manager locally.
                    manager = null;
                }
            }
        }

        #endregion

        #region Exclusivity and monitor event handlers

        /// <summary>
        /// Also fires when code sets SelectedIndex or SelectedItem, for example on a mode change or
        /// when an access change is rolled back. The parse depends on the added item being one of
        /// the combo's space-separated names.
        /// </summary>
        private void exclusivity_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            logger.TraceEvent(TraceEventType.Information, 00, @"Exclusivity selection changed event called.");

            AccessType newAccessType = (AccessType)Enum.Parse(typeof(AccessType), ((string)e.AddedItems[0]).Replace(' ', '_'));

            switch (newAccessType)
            {
                case AccessType.Multiuser:
                    exclusivity.ToolTip = @"Access type is: " + AccessType.Multiuser.ToString().Replace('_', ' ');
                    break;
                case AccessType.Exclusive:
                    exclusivity.ToolTip = @"Access type is: " + AccessType.Exclusive.ToString().Replace('_', ' ');
                    break;
                case AccessType.Forced_exclusive:
                    exclusivity.ToolTip = @"Access type is: " + AccessType.Forced_exclusive.ToString().Replace('_', ' ');
                    break;
            }

            // While a card is open, choosing an access type other than the one applied swaps the
            // Close button for Change access. Choosing the applied one again swaps them back.
            if (card != null && card.IsOpen())
            {
                if (newAccessType == lastValidAccessType)
                {
                    closeCard.Visibility = System.Windows.Visibility.Visible;
                    changeAccess.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    closeCard.Visibility = System.Windows.Visibility.Hidden;
                    changeAccess.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Applies the selected access type to the open card through the manager's LXI management
        /// interface. On success it updates the monitor controls and records the new type. On
        /// failure it puts the combo back to the last valid type. Both paths end with the Close
        /// button shown again.
        /// </summary>
        private void changeAccessBtn_Click(object sender, RoutedEventArgs e)
        {
            logger.TraceEvent(TraceEventType.Information, 00, @"Change access event called.");

            AccessType newExclusivity = (AccessType)Enum.Parse(typeof(AccessType), exclusivity.SelectedItem.ToString().Replace(' ', '_'));

            try
            {
                switch (newExclusivity)
                {
                    // Multiuser turns the monitor controls on and re-fires the saved On or Off
                    // choice, using the same false-then-true toggle as openCard_Click. The two
                    // exclusive cases below disable the controls and clear the delay box.
                    case AccessType.Multiuser:
                        if (card != null && card.IsOpen())
                        {
                            manager.LxiManagement.ChangeCardAccess(card, Pickering.Lxi.Communication.AccessType.Multiuser);
                            multiuserMonitorEnabling.IsEnabled = true;
                            monitorSettings.IsEnabled = true;

                            if (Properties.Settings.Default.MonitorIsEnabled == true)
                            {
                                monitorOn.IsChecked = false;
                                monitorOn.IsChecked = true;
                            }
                            else
                            {
                                monitorOff.IsChecked = false;
                                monitorOff.IsChecked = true;
                            }
                            ms.Text = Properties.Settings.Default.MonitorDelay.ToString();
                        }
                        break;
                    case AccessType.Exclusive:
                        if (card != null && card.IsOpen())
                        {
                            manager.LxiManagement.ChangeCardAccess(card, Pickering.Lxi.Communication.AccessType.Exclusive);
                            multiuserMonitorEnabling.IsEnabled = false;
                            monitorSettings.IsEnabled = false;
                            ms.Text = "";
                        }

                        break;
                    case AccessType.Forced_exclusive:
                        if (card != null && card.IsOpen())
                        {
                            manager.LxiManagement.ChangeCardAccess(card, Pickering.Lxi.Communication.AccessType.SharedExclusive);
                            multiuserMonitorEnabling.IsEnabled = false;
                            monitorSettings.IsEnabled = false;
                            ms.Text = "";
                        }

                        break;
                }
                if (sfpMode == SFPMode.LXI)
                {
                    Properties.Settings.Default.LXIAccessTypeDefaultIndex = exclusivity.SelectedIndex;
                    Properties.Settings.Default.Save();
                }

                lastValidAccessType = newExclusivity;
            }
            catch (Exception ex)
            {
                // The combo holds the display strings, so the enum name is converted to spaces
                // before it is matched. This reselection raises exclusivity_SelectionChanged
                // again.
                exclusivity.SelectedItem = lastValidAccessType.ToString().Replace('_', ' ');
                // pop window to show critical error
                MessageBox.Show(ex.Message, ex.GetType().ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                closeCard.Visibility = System.Windows.Visibility.Visible;
                changeAccess.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        #endregion

        #region File menu items event handlers.

        /// <summary>
        /// SaveState receives the dialog before it is shown, so the plug-in can adjust it while
        /// producing its state object. If the dialog is cancelled nothing is written. Otherwise the
        /// object is written as XML using the plug-in's StateDataType.
        /// </summary>
        private void save_Click(object sender, RoutedEventArgs e)
        {
            logger.TraceEvent(TraceEventType.Information, 00, @"Save SFP state event called.");

            try
            {
                // save SFP state
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                dlg.Filter = @"Extensible Markup Language (*.xml)|*.xml";
                object xmlSettings = SFPContent.SaveState(dlg);
                if (dlg.ShowDialog() == true)
                {
                    using (TextWriter tw = new StreamWriter(dlg.FileName))
                        new XmlSerializer(SFPContent.StateDataType).Serialize(tw, xmlSettings);
                }
            }
            catch (Exception ex)
            {
                // pop window to show critical error
                MessageBox.Show(ex.Message, ex.GetType().ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Reads a state file and hands the deserialized object to the plug-in's LoadState. With a
        /// real card the user must confirm first, because loading can change the card's state; in
        /// Simulation there is no prompt.
        /// </summary>
        private void load_Click(object sender, RoutedEventArgs e)
        {
            logger.TraceEvent(TraceEventType.Information, 00, @"Load SFP state event called.");

            try
            {
                // load SFP state
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.Filter = @"XML Files (*.xml)|*.xml";
                if (dlg.ShowDialog() == true)
                {
                    if(sfpMode != SFPMode.Simulation)
                        if (MessageBoxResult.Yes != MessageBox.Show(@"The operation 'Load' can change state of the openned card. Do you really want to continue?", this.Title, MessageBoxButton.YesNo,
                        MessageBoxImage.Exclamation))
                            return;

                    using (TextReader tr = new StreamReader(dlg.FileName))
                        SFPContent.LoadState(new XmlSerializer(SFPContent.StateDataType).Deserialize(tr));
                }
            }
            catch (Exception ex)
            {
                // pop window to show critical error
                MessageBox.Show(ex.Message, ex.GetType().ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Forwards to the plug-in and shows any exception it raises; nothing here changes the
        /// parent's own state.
        /// </summary>
        private void reset_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SFPContent.ResetState();
            }
            catch (Exception ex)
            {
                // pop window to show critical error
                MessageBox.Show(ex.Message, ex.GetType().ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        #region Settings and Help menu items event handlers.

        /// <summary>
        /// Shows the LXI search settings dialog modally; the parent reads nothing back from it.
        /// </summary>
        private void searchSettings_Click(object sender, RoutedEventArgs e)
        {
            LXISearchSettings window = new LXISearchSettings(this.Icon);
            window.ShowDialog();
            window.Close();
        }

        /// <summary>
        /// Opens the plug-in's help file through the shell. Every failure, including a missing file
        /// or no program registered for it, is reported as a "not found" message.
        /// </summary>
        private void documentation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(SFPContent.HelpFileName);
            }
            catch (Exception ex)
            {
                // Raise if MIME Type/File Association prevents opening and if file not found
                MessageBox.Show(string.Format(@"Help file {0} not found.", SFPContent.HelpFileName), ex.GetType().ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The version shown is that of the plug-in's assembly, the same text the constructor puts
        /// in the toolbar.
        /// </summary>
        private void about_Click(object sender, RoutedEventArgs e)
        {
            string SFPVersion = "Version: " + Assembly.GetAssembly(SFPContent.GetType()).GetName().Version.ToString();

            About aboutWindow = new About(supportedCards, SFPVersion, Icon, this.Title);
            aboutWindow.ShowDialog();
            aboutWindow.Close();
        }

        #endregion

        #region Butom line event handlers

        /// <summary>
        /// Passes a placeholder text instead of the full model when no card has been resolved.
        /// </summary>
        private void cardInfo_Click(object sender, RoutedEventArgs e)
        {
            CardInformations cardInformations = new CardInformations(supportedCards, string.IsNullOrEmpty(cardFullModel) ? "Card model is not available" : cardFullModel, this.Icon);
            cardInformations.ShowDialog();
            cardInformations.Close();
        }

        /// <summary>
        /// Puts the plug-in's status text in the status box. openCard_Click calls it with null
        /// arguments right after opening.
        /// </summary>
        private void status_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Cursor = Cursors.Wait;
                txtbxStatus.Text = SFPContent.CardStatusRequest();
            }
            catch (Exception ex)
            {
                // pop window to show critical error
                MessageBox.Show(ex.Message, ex.GetType().ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                this.Cursor = Cursors.Arrow;
            }
        }

        #endregion

        #region Search LXI bar's events

        /// <summary>
        /// Pressing Enter in the IP box runs a search against the typed address.
        /// </summary>
        private void manuallyIP_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                searchCards_Click(sender, null);
        }

        /// <summary>
        /// The search button is enabled only while the IP box is not empty. Switching to PXI or
        /// Simulation clears the box, which disables the button.
        /// </summary>
        private void manuallyIP_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (String.IsNullOrEmpty(manuallyIP.Text))
            {
                searchCards.IsEnabled = false;
            }
            else
            {
                searchCards.IsEnabled = true;
            }
        }

        #endregion

        #region Card monitoring event handler

        /// <summary>
        /// Surrogate event handler for monitoring. This function will not called directly because no instance of UIElement in
        /// the separated thread (i,e no dispatcher). Instead this surrogate function calls the dispatcher and as a result of 
        /// the following actions call the 'UpdateSFPState()' as work item.
        /// </summary>
        /// <param name="sender"> System.Timers.Timer object type</param>
        /// <param name="e"> System.Timers.ElapsedEventArgs object type </param>
        private void callUpdateCardState(object sender, ElapsedEventArgs e)
        {
            try
            {
                // BeginInvoke only queues the call, so the timer thread does not wait. The catch
                // here covers the queuing itself, not UpdateSFPState, which runs later on the UI
                // thread.
                this.Dispatcher.BeginInvoke((Action)(() => SFPContent.UpdateSFPState()));
            }
            catch (Exception ex)
            {
                // pop window to show critical error
                MessageBox.Show(ex.Message, ex.GetType().ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        #region Close window event handlers
        /// <summary>
        /// The plug-in is notified on exit. Cancel is never set, so the window closes even if
        /// CardClosing throws.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                SFPContent.CardClosing();
            }
            catch (Exception ex)
            {
                // pop window to show critical error
                MessageBox.Show(ex.Message, ex.GetType().ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void menuClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion

        #region Monitor delay check's events

        /// <summary>
        /// The Set button is enabled only while the text differs from the saved delay. For example,
        /// with 1000 saved, typing "500" enables it and typing "1000" disables it again.
        /// </summary>
        private void ms_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ms.Text != Properties.Settings.Default.MonitorDelay.ToString())
            {
                setMonitorDelay.IsEnabled = true;
            }
            else
                setMonitorDelay.IsEnabled = false;
        }

        #endregion

        #region Monitor On/Off media button's events

        /// <summary>
        /// Backing field for MultiuserMonitorState; it starts false, matching the timer, which is
        /// created disabled.
        /// </summary>
        bool _multiuserMonitorState = false;
        /// <summary>
        /// Alter application and monitor thread state.
        /// </summary>
        bool MultiuserMonitorState
        {
            get
            {
                return _multiuserMonitorState;
            }
            // Unchecking the opposite button keeps On and Off acting as one pair. The timer
            // follows the value, and the setting is saved only when it really changes.
            set
            {
                // if true Monitor is enabled.
                if (value == true)
                {
                    monitorOff.IsChecked = false;
                    multiuserMonitorTimer.Enabled = true;
                }
                // if false Monitor is disabled.
                else
                {
                    monitorOn.IsChecked = false;
                    multiuserMonitorTimer.Enabled = false;
                }
                // Save settings only when changed.
                if (Properties.Settings.Default.MonitorIsEnabled != value)
                {
                    Properties.Settings.Default.MonitorIsEnabled = value;
                    Properties.Settings.Default.Save();
                }

                _multiuserMonitorState = value;
            }
        }

        private void monitorOn_Checked(object sender, RoutedEventArgs e)
        {
            MultiuserMonitorState = true;
        }

        private void monitorOff_Checked(object sender, RoutedEventArgs e)
        {
            MultiuserMonitorState = false;
        }

        /// <summary>
        /// Marking the preview as handled stops a click on an already-checked On button, so a
        /// second click cannot uncheck it. The Off handler below does the same.
        /// </summary>
        private void monitorOn_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (monitorOn.IsChecked == true)
            {
                e.Handled = true;
            }
        }

        private void monitorOff_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (monitorOff.IsChecked == true)
            {
                e.Handled = true;
            }
        }

        #endregion

        /// <summary>
        /// Applies a typed monitor delay in milliseconds. A number of 50 or more is saved and
        /// becomes the timer interval; otherwise the user can cancel to restore the saved value or
        /// keep editing. For example, "20" is rejected and "250" is accepted.
        /// </summary>
        private void setMonitorDelay_Click(object sender, RoutedEventArgs e)
        {
            double result;
            if (double.TryParse(ms.Text, out result) && result >= 50d)
            {
                Properties.Settings.Default.MonitorDelay = result;
                Properties.Settings.Default.Save();

                multiuserMonitorTimer.Interval = Properties.Settings.Default.MonitorDelay;
                if (MultiuserMonitorState == true)
                {
                    // While monitoring is on, the timer is switched off and on again so that the
                    // countdown restarts with the new interval.
                    multiuserMonitorTimer.Enabled = false;
                    multiuserMonitorTimer.Enabled = true;
                }
                setMonitorDelay.IsEnabled = false;
            }
            else
            {
                if (MessageBoxResult.Cancel == MessageBox.Show("Monitor delay time must be bigger than 50 ms.", @"Monitor error", MessageBoxButton.OKCancel, MessageBoxImage.Error))
                {
                    ms.Text = Properties.Settings.Default.MonitorDelay.ToString();
                }
                else
                    ms.Focus();
            }
        }

        /// <summary>
        /// Sets enabled state and visibility for every control in one of nine UI phases. Some
        /// phases also clear availableCards, which empties the combo. Phases without a matching
        /// case leave the controls unchanged.
        /// </summary>
        private void EnableDisableControls(SFPAction action)
        {
            switch(action)
            {
                case SFPAction.SimulationSelected:
                    manuallyIP.IsEnabled = false;
                    searchLXI.IsEnabled = false;
                    selectCard.IsEnabled = true;
                    searchCards.IsEnabled = false;
                    availableCards.Clear();
                    openCard.IsEnabled = true;
                    searchSettings.IsEnabled = false;
                    exclusivity.IsEnabled = false;
                    // The monitor controls are touched only while a card is open, which the mode
                    // buttons normally prevent. This applies to all three mode-selection cases.
                    if(card != null && card.IsOpen())
                    {
                        multiuserMonitorEnabling.IsEnabled = false;
                        monitorSettings.IsEnabled = false;
                    }
                    break;
                case SFPAction.PxiSelected:
                    PXICheck.IsEnabled = true;
                    LXICheck.IsEnabled = true;
                    demoCheck.IsEnabled = true;
                    manuallyIP.IsEnabled = false;
                    searchLXI.IsEnabled = false;
                    searchCards.IsEnabled = true;
                    selectCard.IsEnabled = false;
                    availableCards.Clear();
                    openCard.IsEnabled = false;
                    searchSettings.IsEnabled = false;
                    exclusivity.IsEnabled = false;
                    if(card != null && card.IsOpen())
                    {
                        multiuserMonitorEnabling.IsEnabled = false;
                        monitorSettings.IsEnabled = false;
                    }
                    break;
                case SFPAction.LxiSelected:
                    PXICheck.IsEnabled = true;
                    LXICheck.IsEnabled = true;
                    demoCheck.IsEnabled = true;
                    manuallyIP.IsEnabled = true;
                    searchLXI.IsEnabled = true;
                    // The search button follows the IP box here, in the same way as in
                    // manuallyIP_TextChanged.
                    if(manuallyIP.Text != string.Empty)
                        searchCards.IsEnabled = true;
                    else
                        searchCards.IsEnabled = false;
                    selectCard.IsEnabled = false;
                    availableCards.Clear();
                    openCard.IsEnabled = false;
                    searchSettings.IsEnabled = true;
                    if(card != null && card.IsOpen())
                    {
                        multiuserMonitorEnabling.IsEnabled = true;
                        monitorSettings.IsEnabled = true;
                    }
                    break;
                case SFPAction.FindPxiCard:
                    PXICheck.IsEnabled = true;
                    LXICheck.IsEnabled = true;
                    demoCheck.IsEnabled = true;
                    manuallyIP.IsEnabled = false;
                    searchLXI.IsEnabled = false;
                    searchCards.IsEnabled = true;
                    selectCard.IsEnabled = true;
                    openCard.IsEnabled = true;
                    break;
                case SFPAction.FindLxiCard:
                    PXICheck.IsEnabled = true;
                    LXICheck.IsEnabled = true;
                    demoCheck.IsEnabled = true;
                    manuallyIP.IsEnabled = true;
                    searchLXI.IsEnabled = true;
                    searchCards.IsEnabled = true;
                    selectCard.IsEnabled = true;
                    openCard.IsEnabled = true;
                    exclusivity.IsEnabled = true;
                    break;
                case SFPAction.CardOpenned:
                    loadMenu.IsEnabled = true;
                    saveMenu.IsEnabled = true;
                    // Reset stays off in Simulation and is offered only for real cards.
                    if(sfpMode == SFPMode.Simulation)
                        resetMenu.IsEnabled = false;
                    else
                        resetMenu.IsEnabled = true;
                    openCard.Visibility = System.Windows.Visibility.Hidden;
                    closeCard.Visibility = System.Windows.Visibility.Visible;
                    PXICheck.IsEnabled = false;
                    LXICheck.IsEnabled = false;
                    demoCheck.IsEnabled = false;
                    manuallyIP.IsEnabled = false;
                    searchLXI.IsEnabled = false;
                    searchCards.IsEnabled = false;
                    selectCard.IsEnabled = false;
                    openCard.IsEnabled = false;
                    status.IsEnabled = true;
                    cardInfo.IsEnabled = true;
                    // This comparison relies on combo order following the enum, with Multiuser at
                    // index 0.
                    if(LXICheck.IsChecked == true && exclusivity.SelectedIndex == (int)AccessType.Multiuser)
                    {
                        multiuserMonitorEnabling.IsEnabled = true;
                        monitorSettings.IsEnabled = true;

                        ms.Text = Properties.Settings.Default.MonitorDelay.ToString();
                    }
                    break;
                case SFPAction.CardPxiClosed:
                    loadMenu.IsEnabled = false;
                    saveMenu.IsEnabled = false;
                    resetMenu.IsEnabled = false;
                    openCard.Visibility = System.Windows.Visibility.Visible;
                    closeCard.Visibility = System.Windows.Visibility.Hidden;
                    PXICheck.IsEnabled = true;
                    LXICheck.IsEnabled = true;
                    demoCheck.IsEnabled = true;
                    manuallyIP.IsEnabled = false;
                    searchLXI.IsEnabled = false;
                    searchCards.IsEnabled = true;
                    selectCard.IsEnabled = true;
                    status.IsEnabled = false;
                    cardInfo.IsEnabled = false;
                    openCard.IsEnabled = true;
                    multiuserMonitorEnabling.IsEnabled = false;
                    monitorSettings.IsEnabled = false;
                    ms.Text = "";
                    break;
                case SFPAction.CardLxiClosed:
                    loadMenu.IsEnabled = false;
                    saveMenu.IsEnabled = false;
                    resetMenu.IsEnabled = false;
                    openCard.Visibility = System.Windows.Visibility.Visible;
                    closeCard.Visibility = System.Windows.Visibility.Hidden;
                    PXICheck.IsEnabled = true;
                    LXICheck.IsEnabled = true;
                    demoCheck.IsEnabled = true;
                    manuallyIP.IsEnabled = true;
                    searchLXI.IsEnabled = true;
                    searchCards.IsEnabled = true;
                    selectCard.IsEnabled = true;
                    status.IsEnabled = false;
                    // Unlike the PXI and Simulation closed states, the card information button
                    // stays enabled after an LXI card is closed.
                    cardInfo.IsEnabled = true;
                    openCard.IsEnabled = true;
                    multiuserMonitorEnabling.IsEnabled = false;
                    monitorSettings.IsEnabled = false;
                    ms.Text = "";
                    break;
                case SFPAction.CardSimulationClosed:
                    loadMenu.IsEnabled = false;
                    saveMenu.IsEnabled = false;
                    resetMenu.IsEnabled = false;
                    openCard.Visibility = System.Windows.Visibility.Visible;
                    closeCard.Visibility = System.Windows.Visibility.Hidden;
                    PXICheck.IsEnabled = true;
                    LXICheck.IsEnabled = true;
                    demoCheck.IsEnabled = true;
                    manuallyIP.IsEnabled = false;
                    searchLXI.IsEnabled = false;
                    searchCards.IsEnabled = false;
                    selectCard.IsEnabled = true;
                    status.IsEnabled = false;
                    openCard.IsEnabled = true;
                    cardInfo.IsEnabled = false;
                    multiuserMonitorEnabling.IsEnabled = false;
                    monitorSettings.IsEnabled = false;
                    ms.Text = "";
                    break;
            }
        }

        /// <summary>
        /// UI phases passed to EnableDisableControls: mode chosen, cards found for PXI or LXI, card
        /// opened, and card closed for each mode.
        /// </summary>
        private enum SFPAction
        {
            PxiSelected,
            LxiSelected,
            SimulationSelected,
            FindPxiCard,
            FindLxiCard,
            CardOpenned,
            CardPxiClosed,
            CardLxiClosed,
            CardSimulationClosed,
        }

        /// <summary>
        /// The declaration order sets the order of the exclusivity combo and the values cast to and
        /// from its SelectedIndex, so reordering these names would change which access type each
        /// index selects.
        /// </summary>
        private enum AccessType { Multiuser, Exclusive, Forced_exclusive }

        /// <summary>
        /// A single trace source shared by all instances, named after this assembly's simple name.
        /// </summary>
        internal static TraceSource logger = new TraceSource(Assembly.GetAssembly(typeof(ParentSFP)).GetName().Name);
    }
}
