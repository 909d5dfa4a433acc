using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;
using Pickering.Lxi;
using Pickering.Lxi.Piplx;
using SFPTemplate;
using System.Windows.Input;
using System.Collections;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ComponentModel;
using System.Collections.Generic;

namespace PrecisionResistorSFP
{
    // Model precision resistor representation in control panel
    public partial class PrecisionResistor : UserControl, UserControlTemplate
    {
        Piplx.PiplxCard card;
        SimulationData simulationData;
        private int resistorChannelsCount;

        private bool simulation;
        private string cardBaseModel;
        private SupportedCardInfo suppCardInfo;

        private State state;

        #region Subunits

        // voltage reference mux
        private MultiplexerSubunit voltageReferenceMUX;
        
        // calibration mux
        private MultiplexerSubunit calibrationMUX;

        private int precisionOfDigitalTextForSubunit;
        private PrecisionResistorSubunit subunitInUse;

        private string formatStringForSubunit;

        #endregion

        #region Resistor Setting

        // default values for prior reseted channels are stored in this array when DecreaseChannel_Click or IcreaseChannel_Click invoked
        private double?[] resistorDefaultValues;

        private ResistorSettingEnum _resistorSettings;

        // used when state of one wireSwitch is changed programatically by another wireSwitch toggling
        bool ignoreResistorSettingSwitchToggled = false;

        #endregion

        #region Additional Switch
        
        private Pickering.Lxi.SFP.Components.Switch[] switches;
        private SwitchSubunit switchSubunit;
        private int switchesCountMax;

        // used when switched off programatically
        bool switchOff_SwitchStateChanged = false;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="PrecisionResistor"/> class.
        /// </summary>
        public PrecisionResistor()
        {
            InitializeComponent();

            progressBar.AttachKnobs(knobCoarse, knobFine);
            // Both knobs drive the progress bar, which sends the value after a delay through
            // progressBar_sendRequest.
            progressBar.SendRequest += new Pickering.Lxi.SFP.Components.DelayedSendProgressBar.SendRequestDelegate(progressBar_sendRequest);
            
            // Set display such that it reflects knobCoarse_Value
            digitalText.SetBinding(Pickering.Lxi.SFP.Components.DigitalText.FirstEditableValueDP, new System.Windows.Data.Binding("Value") { Source = knobCoarse, Mode = System.Windows.Data.BindingMode.TwoWay });

            // Set SelectedChannel depended binding and event handling
            // label text is bound to SelectedChannel
            ChannelBox.SetBinding(Pickering.Lxi.SFP.Components.DigitalText.FirstEditableValueDP, new System.Windows.Data.Binding("SelectedChannelNumber") { Source = this, Mode = System.Windows.Data.BindingMode.TwoWay });

            // Both wire switches share one handler, which turns their combined state into Open,
            // Short or Resistor.
            DependencyPropertyDescriptor resistorSettingOnSwitchToggledDescriptor = DependencyPropertyDescriptor.FromProperty(Pickering.Lxi.SFP.Components.WireSwitch.SwitchedOnDP, typeof(Pickering.Lxi.SFP.Components.WireSwitch));
            resistorSettingOnSwitchToggledDescriptor.AddValueChanged(switchAroundResistor, OnResistorSettingSwitchToggled);
            resistorSettingOnSwitchToggledDescriptor.AddValueChanged(switchAtResistor, this.OnResistorSettingSwitchToggled);

            // initialization of additional switches
            Panel switchesPanel = (Panel)switchesGroup.Content;
            switches = new Pickering.Lxi.SFP.Components.Switch[switchesPanel.Children.Count];
            switchesPanel.Children.CopyTo(switches, 0);

            DependencyPropertyDescriptor switchesDescriptor = DependencyPropertyDescriptor.FromProperty(Pickering.Lxi.SFP.Components.Switch.SwitchedOnDP, typeof(Pickering.Lxi.SFP.Components.Switch));
            foreach (Pickering.Lxi.SFP.Components.Switch sw in switches)
            {
                // Every additional switch reports through Switch_StateChanged. The Tag of each
                // switch gives its bit number.
                switchesDescriptor.AddValueChanged(sw, Switch_StateChanged);
            }
        }

        #region UserControlTemplate cycle implementation methods

        /// <summary>
        /// Cards the opened.
        /// </summary>
        /// <param name="mode">The mode.</param>
        /// <param name="card">The card.</param>
        /// <param name="suppCardInfo">The supp card info.</param>
        /// <param name="baseModel">The base model.</param>
        /// <param name="subModel">The sub model.</param>
        /// <param name="title">The title.</param>
        public void CardOpened(SFPMode mode, object card, SupportedCardInfo suppCardInfo, string baseModel, string subModel, out string title)
        {
            cardBaseModel = baseModel;
            this.suppCardInfo = suppCardInfo;

            if (suppCardInfo.KnobMajorTicksCount == null)
            {
                // 11 major ticks are used when the card info does not give a count.
                knobCoarse.MajorTicksCount = 11;
            }
            else
            {
                knobCoarse.MajorTicksCount = suppCardInfo.KnobMajorTicksCount.Value;
            }

            //Initializing of card
            #region Initialization of card

            state = new State();
            state.Model = suppCardInfo.FullModel;

            if (mode == SFPMode.Simulation)
            {
                simulation = true;

                simulationData = (SimulationData)suppCardInfo.Simulation;

                resistorChannelsCount = simulationData.Channels.Count;

                for (int i = 0; i < resistorChannelsCount; i++)
                {
                    state.Channels.Add(new ChannelState()
                        {
                            CurrentResistance = (simulationData.Channels[i].MinimumResistance + (simulationData.Channels[i].MaximumResistance - simulationData.Channels[i].MinimumResistance)/(i+2))
                        });
                }
            }
            else
            {
                simulation = false;

                // Give back reference to card
                this.card = (Piplx.PiplxCard)card;

                #region Determinig resistorChannelsCount

                // get count of resistor channels
                this.resistorChannelsCount = 0;

                for (int i = 0; i < this.card.OutputSubunits.Count; i++)
                {
                    // Counting stops at the first output subunit that is not a precision resistor,
                    // so the resistor subunits must come first: output subunit i is channel i + 1,
                    // and the same index is used everywhere else.
                    if (this.card.OutputSubunits[i].SubunitType != SubunitType.PrecisionResistor)
                        break;

                    this.resistorChannelsCount++;
                }

                // The control cannot work without at least one resistor channel.
                if (resistorChannelsCount == 0)
                    throw new Exception("No resistor subunit found.");

                #endregion

                #region Initialize state.Channels

                for (int i = 0; i < resistorChannelsCount; i++)
                {
                    state.Channels.Add(new ChannelState()
                    {
                        CurrentResistance = double.NaN
                    });
                }

                #endregion
            }

            // There is one slot per channel; a slot stays null until a value is stored when
            // leaving that channel.
            resistorDefaultValues = new double?[resistorChannelsCount];

            loadReferenceAndCalibrationSubunits();

            // The template is the channel count, padded with a space when the count has one digit.
            ChannelBoxStatic.FormatString = resistorChannelsCount + (resistorChannelsCount > 9 ? "" : " ");

            
            if (simulation)
            {
                ChannelBoxStatic.ToolTip = "Card have " + resistorChannelsCount + " resistor channels";
                progressBar.ToolTip = "Value sending progress. Green indicates that displayed value was sent to card.";
            }
            else
            {
                ChannelBoxStatic.ToolTip = null;
                progressBar.ToolTip = null;
            }

            // Knob tooltips are shown only in simulation.
            knobCoarse.ToolTipMode = mode == SFPMode.Simulation;
            knobFine.ToolTipMode = mode == SFPMode.Simulation;

            title = "Precision resistor";

            // SelectedChannelNumber starts at 1, so setting it to 1 again raises no change
            // callback; the first channel is therefore loaded directly here.
            if (SelectedChannelNumber == 1)
                loadSubunit(1);

            SelectedChannelNumber = 1; 
            // A NaN coarse value is centred without sending it. double.Equals treats NaN as equal
            // to itself, which == would not.
            if (knobCoarse.Value.Equals(double.NaN))
            {
                progressBar.SwitchOffSendingValue = true;
                knobCoarse.Value = knobCoarse.Minimum + (knobCoarse.Maximum - knobCoarse.Minimum)/2;
                progressBar.SwitchOffSendingValue = false;
            }

            InitiateAdditionalSwitches();
            ResetState();
            #endregion
        }

        /// <summary>
        /// Loads the reference and calibration subunits.
        /// </summary>
        private void loadReferenceAndCalibrationSubunits()
        {
            //voltage reference mux
            if (suppCardInfo.ReferenceSubunitPosition != null)
            {
                if (simulation)
                {
                    state.VoltageReference = VoltageReferenceEnum.GND;
                    rbGnd.IsChecked = true;    
                }
                else
                {
                    // ReferenceSubunitPosition is 1-based.
                    voltageReferenceMUX = (MultiplexerSubunit)card.OutputSubunits[suppCardInfo.ReferenceSubunitPosition.Value - 1];
                    // Bits 1 to 4 map to GND, -12 V, +12 V and External. setVoltageReference uses
                    // the same numbers, and each enum value is its bit minus one.
                    switch (voltageReferenceMUX.GetSelectedBit())
                    {
                        case 1:
                            state.VoltageReference = VoltageReferenceEnum.GND;
                            rbGnd.IsChecked = true;
                            break;
                        case 2:
                            state.VoltageReference = VoltageReferenceEnum.Minus12V;
                            rbMinus12V.IsChecked = true;
                            break;
                        case 3:
                            state.VoltageReference = VoltageReferenceEnum.Plus12V;
                            rbPlus12V.IsChecked = true;
                            break;
                        case 4:
                            state.VoltageReference = VoltageReferenceEnum.EXTERNAL;
                            rbExternal.IsChecked = true;
                            break;
                        default:
                            throw new Exception("Voltage reference subunit contains non recognized bit values.");
                    }
                }
                this.voltageReference.IsEnabled = true;
            }
            else
            {
                this.voltageReference.IsEnabled = false;
            }

            // calibration mux
            if (suppCardInfo.CalibrationSubunitPosition != null)
            {
                if (simulation)
                {
                    state.ChannelToCalibrate = 0;
                }
                else
                {
                    // CalibrationSubunitPosition is 1-based.
                    calibrationMUX = (MultiplexerSubunit)card.OutputSubunits[suppCardInfo.CalibrationSubunitPosition.Value - 1];
                    int value = calibrationMUX.GetSelectedBit();
                    if (value==-1)
                    {
                        state.ChannelToCalibrate = 0;
                        channelToCalibrate.FirstEditableValue = double.NaN;
                    }
                    else
                    {
                        // Each channel owns three consecutive bits of the calibration multiplexer,
                        // starting at bit 1. Examples: bit 1 gives channel 1, bit 4 gives channel
                        // 2, and bit 7 gives channel 3. A result of -1 means no bit is selected.
                        state.ChannelToCalibrate = value / 3 + 1;
                        channelToCalibrate.FirstEditableValue = state.ChannelToCalibrate;
                    }
                }
                this.calibrationSettings.IsEnabled = true;
            }
            else
            {
                this.calibrationSettings.IsEnabled = false;                
            }

        }

        /// <summary>
        /// Invoked before a card is closed.
        /// Used at this example for resetting controls that may not
        /// get their default state back before next card is opened.
        /// </summary>
        public void CardClosing()
        {
            // Clearing the buttons means that checking one for the next card raises Checked again
            // and reaches that card's multiplexer.
            progressBar.InterruptProgress();

            rbGnd.IsChecked = false;
            rbExternal.IsChecked = false;
            rbMinus12V.IsChecked = false;
            rbPlus12V.IsChecked = false;

            chbCalibrationChannel.IsChecked = false;
            channelToCalibrate.FirstEditableValue = double.NaN;
        }

        /// <summary>
        /// Loads the resistor subunit in memory to controls. Used to change actual loaded card channel. 
        /// </summary>
        private void loadSubunit(int numberOfResistorSumbunit)
        {
            _resistorSettings = ResistorSettingEnum.UnSet;
            if (simulation)
            {
                Channel currentChannel = simulationData.Channels[numberOfResistorSumbunit - 1];

                // resistor fields
                lblMinimumResistance.Content = currentChannel.MinimumResistance;
                lblMaximumResistance.Content = currentChannel.MaximumResistance;
                lblResolution.Content = currentChannel.Resolution;
                lblCalibrationDate.Content = "00.00.0000";

                knobCoarse.SetMinAndMax(currentChannel.MinimumResistance, currentChannel.MaximumResistance);

                // A negative weight becomes the number of decimal places, and zero or above means
                // none. Example: a weight of -2 gives "{0:N2} Ohm".
                precisionOfDigitalTextForSubunit = digitalText.determineWeightOfMostPreciseDigit(currentChannel.Resolution);
                if (precisionOfDigitalTextForSubunit < 0)
                    precisionOfDigitalTextForSubunit = Math.Abs(precisionOfDigitalTextForSubunit);
                else
                    precisionOfDigitalTextForSubunit = 0;

                formatStringForSubunit = "{0:N" + Math.Abs(precisionOfDigitalTextForSubunit) + "} Ohm";

                loadResistance(state.Channels[numberOfResistorSumbunit - 1].CurrentResistance);

            }
            else
            {
                subunitInUse = (PrecisionResistorSubunit)card.OutputSubunits[numberOfResistorSumbunit - 1];

                // resistor fields
                lblMinimumResistance.Content = subunitInUse.MinimumResistance;
                lblMaximumResistance.Content = subunitInUse.MaximumResistance;
                lblResolution.Content = subunitInUse.InternalDelta;
                CalibrationDate date = subunitInUse.ReadCalibrationDate(CalibrationStore.Main);
                DateTime d = new DateTime();
                System.Globalization.Calendar cal = CultureInfo.InvariantCulture.Calendar;
                // A new DateTime is the 1st of January of year 1. Adding Year - 1 years reaches
                // the 1st of January of the calibration year, and Day is then added as a number of
                // days. Example: a Day of 31 lands on the 1st of February.
                d = d.AddYears(date.Year - 1);
                d = d.AddDays(date.Day);
                lblCalibrationDate.Content = cal.GetDayOfMonth(d) + ". " + cal.GetMonth(d) + ". " + cal.GetYear(d);

                knobCoarse.SetMinAndMax(subunitInUse.MinimumResistance, subunitInUse.MaximumResistance);

                // This uses the same decimals rule as the simulation branch, based on the card's
                // InternalDelta.
                precisionOfDigitalTextForSubunit = digitalText.determineWeightOfMostPreciseDigit(subunitInUse.InternalDelta);
                if(precisionOfDigitalTextForSubunit <0)
                    precisionOfDigitalTextForSubunit = Math.Abs(precisionOfDigitalTextForSubunit);
                else
                    precisionOfDigitalTextForSubunit = 0;

                formatStringForSubunit = "{0:N" + Math.Abs(precisionOfDigitalTextForSubunit) + "} Ohm";

                loadResistance(subunitInUse.GetValue());
            }

            // Outside Resistor mode, the fine knob gets the channel's stored value or the middle
            // of its range. This is done without sending anything to the card.
            if (ResistorSetting != ResistorSettingEnum.Resistor)
            {
                progressBar.SwitchOffSendingValue = true;
                if (resistorDefaultValues[numberOfResistorSumbunit - 1] != null)
                    knobFine.Value = resistorDefaultValues[numberOfResistorSumbunit - 1].Value;
                else
                    knobFine.Value = knobCoarse.Minimum + (knobCoarse.Maximum - knobCoarse.Minimum) / 2;
                progressBar.SwitchOffSendingValue = false;
            }

            // The fine knob works three decades below the coarse knob, but never finer than the
            // digits shown. Example: with 2 decimals and a coarse weight of -2, -5 is limited to
            // -2. That equals the coarse weight, so the coarse weight moves up to -1 to keep the
            // two knobs apart.
            int knobCoarsePrecisionWeight = knobCoarse.PrecisionWeight - 3;
            if (knobCoarsePrecisionWeight < -precisionOfDigitalTextForSubunit)
            {

                knobCoarsePrecisionWeight = -precisionOfDigitalTextForSubunit;
                int diff = knobCoarse.PrecisionWeight - knobCoarsePrecisionWeight;
                if (diff == 0)
                {
                    knobCoarse.PrecisionWeight = knobCoarse.PrecisionWeight + 1;

                    knobCoarse.majorTickLabelsPrecisionWeight = knobCoarse.PrecisionWeight;

                    knobCoarse.updateMinAndMaxEffectively(knobCoarse.Minimum, knobCoarse.Maximum, true);
                }
            }

            // The fine range is the coarse value ± 10^weight, 2 * 10^weight wide, and it is
            // shifted to stay inside the coarse limits. Example: weight 1 at value 500 gives 490
            // to 510, and value 5 with a minimum of 0 gives 0 to 20.
            double min = knobCoarse.Value + Math.Pow(10, knobCoarse.PrecisionWeight) * (-1);
            double max = knobCoarse.Value + Math.Pow(10, knobCoarse.PrecisionWeight);

            if (min < knobCoarse.Minimum)
            {
                min = knobCoarse.Minimum;
                max = Math.Round(min + 2 * Math.Pow(10, knobCoarse.PrecisionWeight));
            }
            else if (max > knobCoarse.Maximum)
            {
                max = knobCoarse.Maximum;
                min = Math.Round(max - 2 * Math.Pow(10, knobCoarse.PrecisionWeight));
            }

            this.knobFine.SetMinAndMax(roundValue(min, knobCoarse.PrecisionWeight - 2), roundValue(max, knobCoarse.PrecisionWeight - 2));

            this.knobFine.UpdateMarker();

            knobFine.PrecisionWeight = knobCoarsePrecisionWeight;

            knobFine.majorTickLabelsPrecisionWeight = knobCoarse.PrecisionWeight - 1;

            // The last argument is true only when the fine range starts at the coarse minimum.
            if (knobFine.Minimum == knobCoarse.Minimum)
                knobFine.updateMinAndMaxEffectively(knobFine.Minimum, knobFine.Maximum, true);
            else
                knobFine.updateMinAndMaxEffectively(knobFine.Minimum, knobFine.Maximum, false);


            ChannelBox.FirstEditableValue = numberOfResistorSumbunit;

            // The checkbox is checked only when the loaded channel is the one selected for
            // calibration.
            if (state.ChannelToCalibrate == 0)
                this.chbCalibrationChannel.IsChecked = false;
            else if (state.ChannelToCalibrate == numberOfResistorSumbunit)
                this.chbCalibrationChannel.IsChecked = true;
            else
                this.chbCalibrationChannel.IsChecked = false;
        }

        /// <summary>
        /// Gets or sets the selected channel number.
        /// </summary>
        /// <value>
        /// The selected channel number.
        /// </value>
        [Category("Brightwell")]
        int SelectedChannelNumber
        {
            get
            {
                // The value is kept as a double because it is bound two-way to the channel
                // DigitalText; the getter and setter convert it to int.
                return Convert.ToInt32((double)GetValue(SelectedChannelNumberDP));
            }
            set 
            {
                SetValue(SelectedChannelNumberDP, (double)value);
                
            }
        }

        /// <summary>
        /// Dependency Property for SelectedChannelNumber.
        /// </summary>
        private static readonly DependencyProperty SelectedChannelNumberDP = DependencyProperty.Register("SelectedChannelNumber", typeof(double), typeof(PrecisionResistor), new FrameworkPropertyMetadata(1.0, On_SelectedChannelNumber_Changed));

        /// <summary>
        /// Special method invoked after SelectedChannelNumber has been changed.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="args">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        static void On_SelectedChannelNumber_Changed(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            PrecisionResistor pr = (PrecisionResistor)d;

            // Any pending delayed send is stopped before the controls switch to another channel.
            pr.progressBar.InterruptProgress();

            int newValue;
            try
            {
                newValue = Convert.ToInt32(args.NewValue);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, e.GetType().ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                // Restoring the old number raises this callback again with a valid value.
                pr.SelectedChannelNumber = Convert.ToInt32(args.OldValue);
                return;
            }

            if (newValue >= 1 && newValue <= pr.resistorChannelsCount)
            {
                try
                {
                    // This stores the value shown for the channel being left, so it can be
                    // restored when that channel is selected again outside Resistor mode. If the
                    // old number does not index the array, the value is kept under the new channel
                    // instead, and any failure there is ignored.
                    pr.resistorDefaultValues[Convert.ToInt32(args.OldValue) - 1] = pr.digitalText.FirstEditableValue;
                }
                catch
                {
                    try
                    {
                        pr.resistorDefaultValues[newValue - 1] = pr.digitalText.FirstEditableValue;
                    }
                    catch { }
                }

                pr.loadSubunit(newValue);
            }
            else
            {
                MessageBox.Show("Channel number is out of resistor channels.", "Channel error", MessageBoxButton.OK, MessageBoxImage.Error);
                pr.SelectedChannelNumber = Convert.ToInt32(args.OldValue);
            }


        }

        /// <summary>
        /// Invoked when decreasing actual channel
        /// </summary>
        private void DecreaseChannel_Click(object sender, RoutedEventArgs e)
        {
            // This keeps the channel number at 1 or above.
            if (SelectedChannelNumber - 1 >= 1)
                SelectedChannelNumber -= 1;
        }

        /// <summary>
        /// Invoked when increasing actual channel
        /// </summary>
        private void IcreaseChannel_Click(object sender, RoutedEventArgs e)
        {
            // This keeps the channel number within the resistor channel count.
            if (SelectedChannelNumber + 1 <= resistorChannelsCount)
                SelectedChannelNumber += 1;
        }

        /// <summary>
        /// Progress event delegation
        /// </summary>
        /// <param name="value">The value.</param>
        private void progressBar_sendRequest(double value)
        {
            // Only Resistor mode sends knob values. Open and Short are sent by the ResistorSetting
            // setter.
            if (ResistorSetting == ResistorSettingEnum.Resistor)
            {
                sendValue(value,false);
                // Focus moves off the text box, so the edited value is no longer being typed over.
                if (digitalText.textBoxGrid.Children[0].IsFocused)
                    digitalText.textBoxGrid.Focus();
            }
        }

        /// <summary>
        /// Sends new Resistance to card or simulation.
        /// </summary>
        private void sendValue(double resistance, bool restoreResistanceFromStateForShortOrOpen)
        {
                        
            if (simulation)
            {
                Console.WriteLine("simulation sending: " + resistance);
                loadResistance(resistance);
            }
            else if (subunitInUse != null && card.IsOpen())
            {
                try
                {
                    //send new value
                    Console.WriteLine("NOT simulation SENDING!: " + resistance);
                    // After setting, the value is read back so that the display shows what the
                    // card holds rather than what was requested.
                    subunitInUse.SetValue(ResistanceSettingMode.Superceed, resistance);

                    //read from subunit
                    loadResistance(subunitInUse.GetValue());
                }
                catch (Exception e)
                {
                    // The inner exception's message is shown when there is one. The card is then
                    // read again, so the controls stay in step with the hardware.
                    MessageBox.Show((e.InnerException == null ? e.Message : e.InnerException.Message) + System.Environment.NewLine + System.Environment.NewLine + "SFP will try to read actual value on card.", e.GetType().ToString(), MessageBoxButton.OK, MessageBoxImage.Error);

                    //load from subunit
                    try
                    {
                        loadResistance(subunitInUse.GetValue());

                        progressBar.updateFineRangeEffectively();
                        knobFine.UpdateMarker();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.InnerException == null ? ex.Message : ex.InnerException.Message, ex.GetType().ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Loads passed resistance to controls
        /// </summary>
        private void loadResistance(double resistance)
        {
            // While this is true, control changes made by the read-back are not sent to the card
            // again, and the ResistorSetting setter does not send 0 or infinity. It must be reset
            // at the end on every path.
            progressBar.SwitchOffSendingValue = true;

            // Values outside the knob range show as Short or Open rather than as a number.
            // Example: with a range of 10 to 1000, anything below 9 shows Short and anything above
            // 1050 shows Open, which catches the 0 and +infinity that Short and Open send.
            if (resistance < knobCoarse.Minimum * 0.9)
            {
                if (ResistorSetting != ResistorSettingEnum.Short)
                    ResistorSetting = ResistorSettingEnum.Short;
                state.Channels[SelectedChannelNumber - 1].CurrentResistance = resistance;
            }
            else if (resistance > knobCoarse.Maximum * 1.05)
            {
                if (ResistorSetting != ResistorSettingEnum.Open)
                    ResistorSetting = ResistorSettingEnum.Open;
                state.Channels[SelectedChannelNumber - 1].CurrentResistance = resistance;
            }
            else
            {
                if (ResistorSetting != ResistorSettingEnum.Resistor)
                    ResistorSetting = ResistorSettingEnum.Resistor;
                knobFine.Value = resistance;
                state.Channels[SelectedChannelNumber - 1].CurrentResistance = resistance;
            }

            progressBar.SwitchOffSendingValue = false;
        }

        /// <summary>
        /// Gets or sets the resistor setting.
        /// </summary>
        /// <value>
        /// The resistor setting.
        /// </value>
        private ResistorSettingEnum ResistorSetting
        {
            get
            {
                return _resistorSettings;
            }
            set
            {
                switch (value)
                {
                    case ResistorSettingEnum.Open:
                        digitalText.FormatString = "< Open >";
                        switchAtResistor.SwitchedOn = false;
                        switchAroundResistor.SwitchedOn = false;
                        digitalText.IsReadOnly = true;
                        progressBar.OpenOrShortBehavior = true;
                        progressBar.InterruptProgress();

                        // Open is sent as +infinity, which loadResistance maps back to Open. When
                        // sending is switched off, only the controls change.
                        if (!progressBar.SwitchOffSendingValue)
                        {
                            sendValue(double.PositiveInfinity, true);
                        }
                        break;
                    case ResistorSettingEnum.Short:
                        digitalText.FormatString = "< Short >";
                        switchAtResistor.SwitchedOn = false;
                        switchAroundResistor.SwitchedOn = true;
                        digitalText.IsReadOnly = true;
                        progressBar.OpenOrShortBehavior = true;
                        progressBar.InterruptProgress();

                        if (!progressBar.SwitchOffSendingValue)
                        {
                            // Short is sent as 0, which loadResistance maps back to Short.
                            sendValue(0, true);
                        }

                        break;
                    case ResistorSettingEnum.Resistor:
                        digitalText.FormatString = formatStringForSubunit;
                        switchAtResistor.SwitchedOn = true;
                        switchAroundResistor.SwitchedOn = false;
                        digitalText.IsReadOnly = false;
                        progressBar.OpenOrShortBehavior = false;

                        // sets fast refresh
                        if (!progressBar.SwitchOffSendingValue)
                        {
                            progressBar.ResetProgress();
                        }

                        break;
                    default:
                        break;
                }

                // The new setting is stored only after the switch, so any code run during the
                // switch still reads the previous setting.
                _resistorSettings = value;
            }
        }

        /// <summary>
        /// Called when any of WireSwitches containing in Resistor group (switchAtResistor, switchAroundResistor ) is switched on or off i.e. Resistor setting is changed
        /// </summary>
        protected void OnResistorSettingSwitchToggled(object sender, EventArgs e)
        {
            // The flag stops toggles that this handler makes itself from re-entering it. IsLoaded
            // ignores toggles made before the control is shown.
            if (IsLoaded && !ignoreResistorSettingSwitchToggled)
            {
                ignoreResistorSettingSwitchToggled = true;

                // Both switches on is not a valid state, so the switch that was not just toggled
                // is turned off.
                if (this.switchAtResistor.SwitchedOn && this.switchAroundResistor.SwitchedOn)
                {
                    if (sender.Equals(switchAtResistor))
                    {
                        switchAroundResistor.SwitchedOn = false;
                    }
                    else
                    {
                        switchAtResistor.SwitchedOn = false;
                    }
                }

                if (!this.switchAtResistor.SwitchedOn && !this.switchAroundResistor.SwitchedOn)
                {
                    ResistorSetting = ResistorSettingEnum.Open;
                }
                else if (!this.switchAtResistor.SwitchedOn && this.switchAroundResistor.SwitchedOn)
                {
                    ResistorSetting = ResistorSettingEnum.Short;
                }
                else if (this.switchAtResistor.SwitchedOn && !this.switchAroundResistor.SwitchedOn)
                {
                    ResistorSetting = ResistorSettingEnum.Resistor;
                }
                ignoreResistorSettingSwitchToggled = false;
            }
        }

        #region ResistorSettings definition

        /// <summary>
        /// ResistorSettings represents states that could be approached through GUI
        /// </summary>
        private enum ResistorSettingEnum
        {
            /// <summary>
            /// state presenting open resistor
            /// </summary>
            Open = 0,
            /// <summary>
            /// state presenting shorted resistor
            /// </summary>
            Short = 1,
            /// <summary>
            /// It presents manual setting of preciese resistor using additional knobs
            /// </summary>
            Resistor = 2,
            /// <summary>
            /// It is unset state
            /// </summary>
            UnSet = 3
        }

        #endregion

        #endregion
        #region UserControlTemplate state implementation methods

                /// <summary>
        /// Saves this state of this SFP instance.
        /// </summary>
        /// <param name="saveStateDialog">SaveFileDialog instance from Microsoft library that could be usefull when designing save dialog</param>
        /// <returns>
        /// serializable instance of state class object
        /// </returns>
        public object SaveState(SaveFileDialog saveStateDialog)
        {
            // For filling State instance card need to read and in load parameterize Code Based subunits and cards this need to call method on card. In this this invoked save dialog 
            saveStateDialog.FileName = cardBaseModel + " -- "
                    + (simulation ? "simulation" : card.Info.SerialNumber.ToString()) + " -- "
                    + DateTime.Now.ToString("G", System.Globalization.CultureInfo.InvariantCulture).Replace(':', '-').Replace('/', '-');

            // Channels still at NaN have not been read yet, so they are read from the card before
            // saving.
            if (!simulation)
            {
                //if new channel parsing is failed then I get old values...
                for (int i = 0; i < resistorChannelsCount; i++)
                {
                    if (state.Channels[i].CurrentResistance.Equals(double.NaN))
                    {
                        state.Channels[i].CurrentResistance = ((PrecisionResistorSubunit)card.OutputSubunits[i]).GetValue();
                    }
                }
            }
            foreach (ChannelState cr in state.Channels)
            {
                // Rounding leaves infinite values as they are, so Open channels are saved as
                // infinity.
                cr.CurrentResistance = Math.Round(cr.CurrentResistance, precisionOfDigitalTextForSubunit);
            }
            return state;
        }

        /// <summary>
        /// Loads given state to present instance.
        /// </summary>
        /// <param name="s">instance of state class</param>
        public void LoadState(object s)
        {
            State stateFromFile = (State)s;

            // A state file can only be loaded onto the model it was saved from.
            if (stateFromFile.Model != state.Model)
            {
                throw new Exception("Model of loaded card does not equals opened card's model.");
            }

            if (simulation)
            {
                for (int i = 0; i < resistorChannelsCount; i++)
                {
                    state.Channels[i].CurrentResistance = stateFromFile.Channels[i].CurrentResistance;
                }
            }
            else
            {
                // load individual subunit
                for (int i = 0; i < resistorChannelsCount; i++)
                {
                    try
                    {
                        ((PrecisionResistorSubunit)card.OutputSubunits[i]).SetValue(ResistanceSettingMode.Superceed, stateFromFile.Channels[i].CurrentResistance);

                        // determine actualy set value
                        stateFromFile.Channels[i].CurrentResistance = ((PrecisionResistorSubunit)card.OutputSubunits[i]).GetValue();
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(e.Message, "Load state error at " + (i + 1) + "th channel.", MessageBoxButton.OK, MessageBoxImage.Error);
                        // the display shows what the card holds of the channels set before the error
                        loadResistance(state.Channels[SelectedChannelNumber - 1].CurrentResistance);
                        progressBar.updateFineRangeEffectively();
                        knobFine.UpdateMarker();
                        return;
                    }
                    
                    // state is updated only after the card has accepted the value. After an error,
                    // the channels before it keep their new values.
                    state.Channels[i].CurrentResistance = stateFromFile.Channels[i].CurrentResistance;
                }
            }

            // Stored per-channel defaults belong to the previous values, so they are cleared.
            resistorDefaultValues = new double?[resistorChannelsCount];
            loadResistance(state.Channels[SelectedChannelNumber - 1].CurrentResistance);

            progressBar.updateFineRangeEffectively();
            knobFine.UpdateMarker();
            
            // the loaded voltage reference reaches the card's multiplexer, the state and the controls through its button
            if (suppCardInfo.ReferenceSubunitPosition != null)
                new RadioButton[] { rbGnd, rbMinus12V, rbPlus12V, rbExternal }[(int)stateFromFile.VoltageReference].IsChecked = true;
            else
                state.VoltageReference = stateFromFile.VoltageReference;
            // the loaded calibration channel reaches the card's multiplexer and the controls
            if (suppCardInfo.CalibrationSubunitPosition != null)
            {
                if (!simulation && stateFromFile.ChannelToCalibrate == 0)
                    calibrationMUX.ClearSubunit();
                else if (!simulation)
                    calibrationMUX.OperateBit((stateFromFile.ChannelToCalibrate - 1) * 3 + 1, true);
                channelToCalibrate.FirstEditableValue = stateFromFile.ChannelToCalibrate == 0 ? double.NaN : stateFromFile.ChannelToCalibrate;
                chbCalibrationChannel.IsChecked = stateFromFile.ChannelToCalibrate == SelectedChannelNumber;
            }
            state.ChannelToCalibrate = stateFromFile.ChannelToCalibrate;

            // Setting SwitchedOn raises Switch_StateChanged, which operates the card bit and
            // updates state. The file must hold at least switchesCountMax switch states.
            for (int i = 0; i < switchesCountMax; i++)
            {
                switches[i].SwitchedOn = stateFromFile.SwitchChannelStates[i].SwitchedOn;
            }
        }

        /// <summary>
        /// Updates the state of the SFP. This method is invoked repeatedly during time with limits definded in ControlPanel. Usefull for updating monitoring GUI fields.
        /// </summary>
        public void UpdateSFPState()
        {
            // the simulation holds its values itself: only a card's can change from outside
            if (!simulation && !progressBar.delayedSendTimer.Enabled)
            {
                try
                {
                    double actVal = subunitInUse.GetValue();

                    // The comparison is exact, so any difference from the card's value reloads the
                    // controls.
                    if (actVal != knobFine.Value)
                    {
                        //has changed load actual to controls
                        loadResistance(actVal);
                        progressBar.updateFineRangeEffectively();
                        knobFine.UpdateMarker();
                    }

                    LoadAdditionalSwitchesState();
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message, e.GetType().ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Resets state of card or restore it to simulation basic state
        /// </summary>
        public void ResetState()
        {
            if (simulation)
            {
                for (int i = 0; i < resistorChannelsCount; i++)
                {
                    state.Channels[i].CurrentResistance = double.PositiveInfinity;
                }

                //reset switch subunit
                if (simulationData.SwitchChannel != null)
                {
                    for (int i = 0; i < switchesCountMax; i++)
                    {
                        switches[i].IsEnabled = true;

                        // The flag keeps Switch_StateChanged from acting on this programmatic
                        // change.
                        switchOff_SwitchStateChanged = true;
                        switches[i].SwitchedOn = false;
                        switchOff_SwitchStateChanged = false;
                        state.SwitchChannelStates[i].SwitchedOn = false;
                    }
                }

            }
            else
            {
                //resets card -> set default state
                card.ClearCard();

                //load individual channel to controls
                for (int i = 0; i < resistorChannelsCount; i++)
                {
                    ((PrecisionResistorSubunit)card.OutputSubunits[i]).SetValue(ResistanceSettingMode.Superceed, double.PositiveInfinity);
                    state.Channels[i].CurrentResistance = double.PositiveInfinity;
                }
            }

            loadResistance(state.Channels[SelectedChannelNumber - 1].CurrentResistance);
            // The multiplexers are read again after clearing, so the controls show their new
            // state.
            loadReferenceAndCalibrationSubunits();
            LoadAdditionalSwitchesState();
        }

        /// <summary>
        /// returns the type of the DeviceManager appropriate for that SFP.
        /// </summary>
        public Type DeviceManagerType
        {
            get { return typeof(Piplx.PiplxManager); }
        }

        /// <summary>
        /// Basic representantion and basic bus and slot positions(if applicable)
        /// </summary>
        public void CardBaseInfoRequest(object card, out string cardRepresentation, out string model, out string bus, out string slot)
        {
            // The card passed in is described, not the one stored by CardOpened.
            Piplx.PiplxCard c = (Piplx.PiplxCard)card;

            model = c.Info.TypeCode;

            bus = c.Info.Bus.ToString();

            slot = c.Info.Device.ToString();

            cardRepresentation = string.Format("{0} [Bus: {1}, Slot: {2}, Serial number: {3}]", model, bus, slot, c.Info.SerialNumber.ToString());
        }

        /// <summary>
        /// Requests the actual status of the card.
        /// </summary>
        /// <returns>
        /// string present actual card status
        /// </returns>
        public string CardStatusRequest()
        {
                if (simulation)
                    return "OK";
                else
                    return card.Info.Diagnostic();
        }

        #endregion

        /// <summary>
        /// Contains name with extension of helpfile.
        /// </summary>
        public string HelpFileName
        {
            get { return "PrecisionResistorSFPHelp.chm"; }
        }
        /// <summary>
        /// returns SimulationDataType.
        /// </summary>
        public Type SimulationDataType
        {
            get { return typeof(SimulationData); }
        }
        /// <summary>
        /// returns StateDataType.
        /// </summary>
        public Type StateDataType
        {
            get { return typeof(State); }
        }
        

        #region Precision Resistor specific

        #region calibration

        /// <summary>
        /// Invokes when chbCalibrationChannel(Checkbox) state is changed.
        /// </summary>
        private void chbCalibrationChannel_Click(object sender, RoutedEventArgs e)
        {
            if (chbCalibrationChannel.IsChecked==true)
            {
                if (!simulation)
                {
                    try
                    {
                        // This is the reverse of the decoding in
                        // loadReferenceAndCalibrationSubunits. Channel 2 operates bit (2 - 1) * 3
                        // + 1 = 4.
                        calibrationMUX.OperateBit((SelectedChannelNumber - 1) * 3 + 1, true);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "Calibration MUX error", MessageBoxButton.OK, MessageBoxImage.Error);
                        // The multiplexer did not switch, so the checkbox is unchecked again.
                        chbCalibrationChannel.IsChecked = false;
                        return;
                    }
                }

                this.state.ChannelToCalibrate = this.SelectedChannelNumber;
                channelToCalibrate.FirstEditableValue = SelectedChannelNumber;
                
            }
            else if (chbCalibrationChannel.IsChecked==false)
            {
                if (!simulation)
                {
                    try
                    {
                        calibrationMUX.ClearSubunit();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "Calibration MUX error", MessageBoxButton.OK, MessageBoxImage.Error);
                        // The card still has the channel selected, so state and the display are
                        // left unchanged.
                        return;
                    }
                }

                this.state.ChannelToCalibrate = 0;
                channelToCalibrate.FirstEditableValue = double.NaN;

            }
        }

        #endregion

        #region Voltage reference

        /// <summary>
        /// Invokes As reaction on Checked event of particular RadioButton representing voltage reference source.
        /// </summary>
        private void rbGnd_Checked(object sender, RoutedEventArgs e)
        {
            setVoltageReference(1, VoltageReferenceEnum.GND);
        }
        /// <summary>
        /// Invokes As reaction on Checked event of particular RadioButton representing voltage reference source.
        /// </summary>
        private void rbMinus12V_Checked(object sender, RoutedEventArgs e)
        {
            setVoltageReference(2, VoltageReferenceEnum.Minus12V);
        }
        /// <summary>
        /// Invokes As reaction on Checked event of particular RadioButton representing voltage reference source.
        /// </summary>
        private void rbPlus12V_Checked(object sender, RoutedEventArgs e)
        {
            setVoltageReference(3, VoltageReferenceEnum.Plus12V);
        }
        /// <summary>
        /// Invokes As reaction on Checked event of particular RadioButton representing voltage reference source.
        /// </summary>
        private void rbExternal_Checked(object sender, RoutedEventArgs e)
        {
            setVoltageReference(4, VoltageReferenceEnum.EXTERNAL);
        }

        /// <summary>
        /// Sets the voltage reference.
        /// </summary>
        /// <param name="bitNumber">The bit number.</param>
        /// <param name="reference">enum representing voltage reading reference.</param>
        private void setVoltageReference(int bitNumber, VoltageReferenceEnum reference) 
        {
            if (!simulation)
            {
                try
                {
                    // bit concerning the voltage reference is switched on - bits of the subunit are numbered from 1
                    voltageReferenceMUX.OperateBit(bitNumber, true);
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message, "Voltage reference error", MessageBoxButton.OK, MessageBoxImage.Error);
                    // the reference was not applied: the button of the one still in force is checked back
                    new RadioButton[] { rbGnd, rbMinus12V, rbPlus12V, rbExternal }[(int)state.VoltageReference].IsChecked = true;
                    return;
                }
            }
            // state changes only after the card has accepted the bit, or always in simulation.
            state.VoltageReference = reference;
        }
        /// <summary>
        /// Represents possible refference sources
        /// </summary>
        public enum VoltageReferenceEnum
        {
            /// <summary>
            /// Ground referencning
            /// </summary>
            GND = 0,
            /// <summary>
            /// -12V referencning
            /// </summary>
            Minus12V = 1,
            /// <summary>
            /// +12V referencning
            /// </summary>
            Plus12V  = 2,
            /// <summary>
            /// External refference reading
            /// </summary>
            EXTERNAL = 3
        }

        #endregion

        #region Switches

        /// <summary>
        /// Initiates the additional switches.
        /// </summary>
        private void InitiateAdditionalSwitches()
        {
            if (simulation)
            {
                if (simulationData.SwitchChannel == null)
                {
                    // Without a switch channel in the simulation data, the whole group is disabled
                    // and no switch states are kept.
                    switchesGroup.IsEnabled = false;
                    switchSubunit = null;
                    switchesCountMax = 0;
                    return;
                }
                switchesGroup.IsEnabled = true;
                // At most 16 switches are used, whatever the subunit offers.
                switchesCountMax = simulationData.SwitchChannel.SwitchCount < 16 ? simulationData.SwitchChannel.SwitchCount : 16;

                // enable switches representing existed bits in this subunit

                for (int i = 0; i < switchesCountMax; i++)
                {
                    switches[i].IsEnabled = true;

                    switchOff_SwitchStateChanged = true;
                    switches[i].SwitchedOn = false;
                    switchOff_SwitchStateChanged = false;
                    // One state entry is added per usable switch, so state index i matches switch
                    // i.
                    state.SwitchChannelStates.Add(new SwitchChannelState() { SwitchedOn = false });
                }

                // disable swithes representing not existed bits in this subunit
                for (int i = switchesCountMax; i < switches.Length; i++)
                {
                    // Switch controls beyond the subunit's bit count stay disabled.
                    switches[i].IsEnabled = false;
                }
            }
            else
            {
                // determine last subunit of this card
                Subunit last = card.Subunits.Last();

                if (last.GetType() == typeof(SwitchSubunit))
                {
                    switchesGroup.IsEnabled = true;
                    switchSubunit = (SwitchSubunit)last;
                    switchesCountMax = switchSubunit.BitsCount < 16 ? switchSubunit.BitsCount : 16;

                    // The card's bits are read before the state entries are added, so those
                    // entries take the card's current positions.
                    LoadAdditionalSwitchesState();
                    // enable switches representing existed bits in this subunit
                    for (int i = 0; i < switchesCountMax; i++)
                    {
                        switches[i].IsEnabled = true;

                        state.SwitchChannelStates.Add(new SwitchChannelState() { SwitchedOn = switches[i].SwitchedOn });
                    }

                    // disable swithes representing not existed bits in this subunit
                    for (int i = switchesCountMax; i < switches.Length; i++)
                    {
                        switches[i].IsEnabled = false;
                    }
                }
                else
                {
                    // Without a switch subunit at the end, no switch states are kept and the group
                    // is disabled.
                    switchesGroup.IsEnabled = false;
                    switchSubunit = null;
                    switchesCountMax = 0;
                }
            }
        }

        /// <summary>
        /// Loads the additional switches state.
        /// </summary>
        private void LoadAdditionalSwitchesState()
        {
            if (!simulation && switchSubunit != null)
            {
                // Switch control i shows BitArray index i, counted from the lowest bit of the
                // first element. The loop does not run while switchesCountMax is 0.
                BitArray bits = new BitArray(switchSubunit.ViewSubunit());
                
                bool[] newStates = new bool[bits.Count];

                bits.CopyTo(newStates, 0);

                for (int i = 0; i < this.switchesCountMax; i++)
                {
                    // Raising the flag around the assignment keeps the card from being written
                    // with the state just read from it.
                    switchOff_SwitchStateChanged = true;
                    
                    this.switches[i].SwitchedOn = newStates[i];

                    switchOff_SwitchStateChanged = false;
                }
            }
        }

        /// <summary>
        /// Special method invoked when one of additional switches is switched on or off.
        /// </summary>
        private void Switch_StateChanged(object sender, EventArgs e)
        {
            // Programmatic changes only mirror the card or state and must not be sent back.
            if (switchOff_SwitchStateChanged)
                return;

            try
            {
                bool newSwitchState = ((Pickering.Lxi.SFP.Components.Switch)sender).SwitchedOn;
                // The Tag holds a 1-based bit number. It is used both as the subunit bit and,
                // minus one, as the index into state.
                int senderNumber = Convert.ToInt32(((Pickering.Lxi.SFP.Components.Switch)sender).Tag);

                if(!simulation)
                    switchSubunit.OperateBit(senderNumber,newSwitchState);

                state.SwitchChannelStates[senderNumber - 1].SwitchedOn = newSwitchState;

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ex.GetType().ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion


        /// <summary>
        /// Rounds the value by set precision weight
        /// </summary>
        private double roundValue(double value, int precisionWeight)
        {
            // A weight of zero or less rounds to that many decimals; a positive weight rounds to a
            // multiple of 10^weight. Examples: (1.2345, -2) gives 1.23 and (1234, 2) gives 1200.
            // Math.Round sends midpoints to the even value, so 1250 with weight 2 gives 1200.
            if (precisionWeight <= 0)
            {
                return Math.Round(value, Math.Abs(precisionWeight));
            }

            double powered = Math.Pow(10,precisionWeight);
            value = value / (powered);
            value = Math.Round(value);
            return value * powered;
        }

        /// <summary>
        /// Jumps onto on label so that knob lose it focus. Used if some other label or a application area recieve focus.
        /// </summary>
        private void coarseKnobArea_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            coarseLabel.Focus();
        }

        /// <summary>
        /// Jumps onto on label so that knob lose it focus. Used if some other label or a application area recieve focus.
        /// </summary>
        private void fineKnobArea_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            fineLabel.Focus();
        }

        /// <summary>
        /// Changes knob label color to indicate that it has focus. Workaround used because of inability to dissable default border visual provided by knob.
        /// </summary>
        private void knobCoarse_GotFocus(object sender, RoutedEventArgs e)
        {
            this.coarseLabel.Foreground = Brushes.Red;
        }

        /// <summary>
        /// Changes knob label color to indicate that it has focus. Workaround used because of inability to dissable default border visual provided by knob.
        /// </summary>
        private void knobFine_GotFocus(object sender, RoutedEventArgs e)
        {
            this.fineLabel.Foreground = Brushes.Red;
        }

        /// <summary>
        /// Changes knob label color to indicate that it lose focus. Workaround used because of inability to dissable default border visual provided by knob.
        /// </summary>
        private void knobCoarse_LostFocus(object sender, RoutedEventArgs e)
        {
            this.coarseLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF0070FF"));
        }

        /// <summary>
        /// Changes knob label color to indicate that it lose focus. Workaround used because of inability to dissable default border visual provided by knob.
        /// </summary>
        private void knobFine_LostFocus(object sender, RoutedEventArgs e)
        {
            this.fineLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF0070FF"));
        }


        #endregion


    }
}
