/*
 * Edits the LXI search settings (two echo ports, two echo timeouts, the RPC port and the broadcast
 * address) stored in application settings. The constructor loads the saved values. It then works
 * out one IPv4 broadcast address per usable network interface, which the combo box offers by
 * interface name. Each text box is checked when it loses focus, and OK checks all of them again in
 * a fixed order. Settings are saved only when all six values pass; Cancel and Escape close without
 * saving.
 */
using Pickering.Lxi.Communication;
using System;
using System.Collections.Specialized;
using System.Net.NetworkInformation;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SFPParentWindow
{
    public partial class LXISearchSettings : Window
    {
        /// <summary>
        /// Holds broadcast addresses that run parallel to the names list bound to broadcastAddress,
        /// so combo index i maps to broadcasts[i]. Index 0 is the limited broadcast.
        /// </summary>
        private StringCollection broadcasts;

        public LXISearchSettings(ImageSource ico)
        {
            this.InitializeComponent();
            this.Icon = ico;
            this.brEchPo.Text = Properties.Settings.Default.BroadcastEchoPort.ToString();
            this.brEchTi.Text = Properties.Settings.Default.BroadcastEchoTimeout.ToString();
            this.RPCPort.Text = Properties.Settings.Default.RPCPort.ToString();
            this.diEchPo.Text = Properties.Settings.Default.DirectEchoPort.ToString();
            this.diEchTi.Text = Properties.Settings.Default.DirectEchoTimeout.ToString();
            this.brAd.Text = Properties.Settings.Default.BroadcastAddress;

            StringBuilder sb = new StringBuilder();
            NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            StringCollection names = new StringCollection();
            this.broadcasts = new StringCollection();

            // The first entry is always added, even when no interface qualifies.
            names.Add("Default address");
            this.broadcasts.Add("255.255.255.255");

            for (int i = 0; i < networkInterfaces.Length; i++)
            {

                // Only IPv4-capable, non-loopback interfaces are considered.
                if (networkInterfaces[i].Supports(NetworkInterfaceComponent.IPv4) &&
                    networkInterfaces[i].NetworkInterfaceType != NetworkInterfaceType.Loopback)
                {
                    // The builder is shared across interfaces, so it is cleared before each one is
                    // built.
                    sb.Clear();

                    if (networkInterfaces[i].GetIPProperties().UnicastAddresses == null || 
                        networkInterfaces[i].GetIPProperties().UnicastAddresses.Count == 0)
                    {
                        continue;
                    }

                    foreach (UnicastIPAddressInformation uniAddrInfo in networkInterfaces[i].GetIPProperties().UnicastAddresses)
                    {
                        // Skips IPv6 addresses, whose text contains ':', and addresses with no
                        // IPv4 mask.
                        if (uniAddrInfo.Address.ToString().Contains(":") || uniAddrInfo.IPv4Mask == null)
                            continue;

                        Byte[] mask = uniAddrInfo.IPv4Mask.GetAddressBytes();
                        Byte[] address = uniAddrInfo.Address.GetAddressBytes();

                        for (int j = 0; j < mask.Length; j++)
                        {
                            if (mask[j] == 255)
                            {
                                sb.Append(address[j].ToString());
                            }
                            else
                            {
                                sb.Append((address[j] | (255 - mask[j])).ToString());
                            }
                            if (j != mask.Length - 1) sb.Append(".");
                        }
                        this.broadcasts.Add(sb.ToString());
                        names.Add(networkInterfaces[i].Name);
                        // Only the first qualifying IPv4 address of an interface is used, so each
                        // name gets exactly one broadcast address and the two lists stay aligned.
                        break;
                    }
                }
                this.broadcastAddress.ItemsSource = names;
            }

            // Starts with no selection, then selects the entry whose address equals the saved one
            // (the last match if several are equal). If none matches, the combo stays empty while
            // brAd still shows the saved address.
            this.broadcastAddress.SelectedIndex = -1;
            for (int i = 0; i < this.broadcasts.Count; ++i)
            {
                if (Properties.Settings.Default.BroadcastAddress == this.broadcasts[i]) this.broadcastAddress.SelectedIndex = i;
            }

        }

        /// <summary>
        /// Runs before focus leaves the broadcast echo port box. The check is skipped when focus
        /// moves to Cancel, to Set default values, to nothing, or to the parent window, so the user
        /// can leave without fixing the value. For invalid text, choosing Cancel in the message box
        /// restores the saved setting, and choosing OK sets Handled, which keeps focus in the box.
        /// </summary>
        private void brEchoPort_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!PortIsValid(((TextBox)sender).Text) && !Equals(e.NewFocus, this.btnCancel) && !Equals(e.NewFocus, btnSetDefaultValues)
                && e.NewFocus != null && e.NewFocus.GetType() != typeof(ParentSFP))
            {
                if (MessageBoxResult.Cancel == MessageBox.Show("Broadcast echo port must be number between 0 and 65535.", "Search settings validation error", 
                    MessageBoxButton.OKCancel, MessageBoxImage.Error))
                {
                    ((TextBox)sender).Text = Properties.Settings.Default.BroadcastEchoPort.ToString();
                }
                else
                {
                    e.Handled = true;
                }
            }
        }
        /// <summary>
        /// Same focus rules as the port handler, but validated with TimeoutIsValid; Cancel restores
        /// the saved broadcast echo timeout.
        /// </summary>
        private void brEchTi_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!TimeoutIsValid(((TextBox)sender).Text) && !Equals(e.NewFocus, this.btnCancel) && !Equals(e.NewFocus, btnSetDefaultValues)
                && e.NewFocus != null && e.NewFocus.GetType() != typeof(ParentSFP))
            {
                if (MessageBoxResult.Cancel == MessageBox.Show("Broadcast echo timeout must be number.", "Search settings validation error",
                    MessageBoxButton.OKCancel, MessageBoxImage.Error))
                {
                    ((TextBox)sender).Text = Properties.Settings.Default.BroadcastEchoTimeout.ToString();
                }
                else
                {
                    e.Handled = true;
                }
            }
        }
        /// <summary>
        /// Same pattern for the RPC port, with the 0 to 65535 range from PortIsValid.
        /// </summary>
        private void RPCPort_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!PortIsValid(((TextBox)sender).Text) && !Equals(e.NewFocus, this.btnCancel) && !Equals(e.NewFocus, btnSetDefaultValues)
                && e.NewFocus != null && e.NewFocus.GetType() != typeof(ParentSFP))
            {
                if (MessageBoxResult.Cancel == MessageBox.Show("RPC port must be number between 0 and 65535.", "Search settings validation error",
                    MessageBoxButton.OKCancel, MessageBoxImage.Error))
                {
                    ((TextBox)sender).Text = Properties.Settings.Default.RPCPort.ToString();
                }
                else
                {
                    e.Handled = true;
                }
            }
        }
        private void diEchPo_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!PortIsValid(((TextBox)sender).Text) && !Equals(e.NewFocus, this.btnCancel) && !Equals(e.NewFocus, btnSetDefaultValues)
                && e.NewFocus != null && e.NewFocus.GetType() != typeof(ParentSFP))
            {
                if (MessageBoxResult.Cancel == MessageBox.Show("Direct echo port must be number between 0 and 65535.", "Search settings validation error",
                    MessageBoxButton.OKCancel, MessageBoxImage.Error))
                {
                    ((TextBox)sender).Text = Properties.Settings.Default.DirectEchoPort.ToString();
                }
                else
                {
                    e.Handled = true;
                }
            }
        }
        /// <summary>
        /// Same pattern for the direct echo timeout; TimeoutIsValid also accepts 0.
        /// </summary>
        private void diEchTi_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!TimeoutIsValid(((TextBox)sender).Text) && !Equals(e.NewFocus, this.btnCancel) && !Equals(e.NewFocus, btnSetDefaultValues)
                && e.NewFocus != null && e.NewFocus.GetType() != typeof(ParentSFP))
            {
                if (MessageBoxResult.Cancel == MessageBox.Show("Direct echo timeout must be positive number.", "Search settings validation error",
                    MessageBoxButton.OKCancel, MessageBoxImage.Error))
                {
                    ((TextBox)sender).Text = Properties.Settings.Default.DirectEchoTimeout.ToString();
                }
                else
                {
                    e.Handled = true;
                }
            }
        }
        /// <summary>
        /// Same pattern for the broadcast address, using the shape check in
        /// BroadCastAddressIsValid.
        /// </summary>
        private void brAd_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!BroadCastAddressIsValid(((TextBox)sender).Text) && !Equals(e.NewFocus, this.btnCancel) && !Equals(e.NewFocus, btnSetDefaultValues)
                && e.NewFocus != null && e.NewFocus.GetType() != typeof(ParentSFP))
            {
                if (MessageBoxResult.Cancel == MessageBox.Show("Broadcast address is not valid.", "Search settings validation error",
                    MessageBoxButton.OKCancel, MessageBoxImage.Error))
                {
                    ((TextBox)sender).Text = Properties.Settings.Default.BroadcastAddress;
                }
                else
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Returns true only for integer text from 0 to 65535 inclusive. For example, "80" passes,
        /// while "65536", "-1", "abc" and "" all fail. TryParse with default styles also accepts
        /// surrounding whitespace, such as " 80 ".
        /// </summary>
        private bool PortIsValid(string str)
        {
            int port;
            if (Int32.TryParse(str, out port))
            {
                if (port < 0 || port > 65535) return false;
                return true;
            }
            return false;
        }

        private bool TimeoutIsValid(string str)
        {
            int timeout;
            if (Int32.TryParse(str, out timeout))
            {
                // Zero is accepted; only negative numbers and non-integer text are rejected.
                if (timeout < 0) return false;
                return true;
            }
            return false;
        }

        private bool BroadCastAddressIsValid(string str)
        {
            var ipRegEx = new Regex(@"^\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}$", RegexOptions.IgnoreCase);
            if (ipRegEx.Match(str).Success)
                return true;
            return false;
        }

        /// <summary>
        /// Fills the boxes with the default values stored as strings in the settings metadata and
        /// realigns the combo box with the default address. Nothing is saved until OK_Click.
        /// </summary>
        private void setDefaultValues_Click(object sender, RoutedEventArgs e)
        {
            this.brEchPo.Text = (Properties.Settings.Default.Properties["BroadcastEchoPort"].DefaultValue as string);
            this.brEchTi.Text = (Properties.Settings.Default.Properties["BroadcastEchoTimeout"].DefaultValue as string);
            this.RPCPort.Text = (Properties.Settings.Default.Properties["RPCPort"].DefaultValue as string);
            this.diEchPo.Text = (Properties.Settings.Default.Properties["DirectEchoPort"].DefaultValue as string);
            this.diEchTi.Text = (Properties.Settings.Default.Properties["DirectEchoTimeout"].DefaultValue as string);
            this.brAd.Text = (Properties.Settings.Default.Properties["BroadcastAddress"].DefaultValue as string);
            this.broadcastAddress.SelectedIndex = -1;
            for (int i = 0; i < this.broadcasts.Count; ++i)
            {
                if (this.brAd.Text == this.broadcasts[i]) this.broadcastAddress.SelectedIndex = i;
            }
            btnOK.Focus();
        }

        /// <summary>
        /// Checks the fields in on-screen order and stops at the first invalid one. Cancel in the
        /// message box restores that field's saved value, and OK focuses the field. In both cases
        /// the window stays open and the later fields are not checked until OK is pressed again.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (!PortIsValid(this.brEchPo.Text))
            {
                if (MessageBoxResult.Cancel == MessageBox.Show("Broadcast echo port must be number between 0 and 65535.", "Search settings validation error",
                    MessageBoxButton.OKCancel, MessageBoxImage.Error))
                {
                    this.brEchPo.Text = Properties.Settings.Default.BroadcastEchoPort.ToString();
                    return;
                }
                else
                {
                    this.brEchPo.Focus();
                    return;
                }
            }

            if (!TimeoutIsValid(this.brEchTi.Text))
            {
                if (MessageBoxResult.Cancel == MessageBox.Show("Broadcast echo timeout must be number.", "Search settings validation error",
                    MessageBoxButton.OKCancel, MessageBoxImage.Error))
                {
                    this.brEchTi.Text = Properties.Settings.Default.BroadcastEchoTimeout.ToString();
                    return;
                }
                else
                {
                    this.brEchTi.Focus();
                    return;
                }
            }

            if (!PortIsValid(this.RPCPort.Text))
            {
                if (MessageBoxResult.Cancel == MessageBox.Show("Broadcast listening port must be number between 0 and 65535.", "Search settings validation error",
                    MessageBoxButton.OKCancel, MessageBoxImage.Error))
                {
                    this.RPCPort.Text = Properties.Settings.Default.RPCPort.ToString();
                    return;
                }
                else
                {
                    this.RPCPort.Focus();
                    return;
                }
            }

            if (!PortIsValid(this.diEchPo.Text))
            {
                if (MessageBoxResult.Cancel == MessageBox.Show("Direct echo port must be number between 0 and 65535.", "Search settings validation error",
                    MessageBoxButton.OKCancel, MessageBoxImage.Error))
                {
                    this.diEchPo.Text = Properties.Settings.Default.DirectEchoPort.ToString();
                    return;
                }
                else
                {
                    this.diEchPo.Focus();
                    return;
                }
            }

            if (!TimeoutIsValid(this.diEchTi.Text))
            {
                if (MessageBoxResult.Cancel == MessageBox.Show("Direct echo timeout must be positive number.", "Search settings validation error",
                    MessageBoxButton.OKCancel, MessageBoxImage.Error))
                {
                    this.diEchTi.Text = Properties.Settings.Default.DirectEchoTimeout.ToString();
                    return;
                }
                else
                {
                    this.diEchTi.Focus();
                    return;
                }
            }

            if (!BroadCastAddressIsValid(this.brAd.Text))
            {
                if (MessageBoxResult.Cancel == MessageBox.Show("Broadcast address is not valid.", "Search settings validation error",
                    MessageBoxButton.OKCancel, MessageBoxImage.Error))
                {
                    this.brAd.Text = Properties.Settings.Default.BroadcastAddress;
                    return;
                }
                else
                {
                    this.brAd.Focus();
                    return;
                }
            }

            // These Parse calls cannot fail here, because each text has just passed TryParse with
            // the same default styles and culture.
            Properties.Settings.Default.BroadcastEchoPort = Int32.Parse(this.brEchPo.Text);
            Properties.Settings.Default.BroadcastEchoTimeout = Int32.Parse(this.brEchTi.Text);
            Properties.Settings.Default.RPCPort = Int32.Parse(this.RPCPort.Text);
            Properties.Settings.Default.DirectEchoPort = Int32.Parse(this.diEchPo.Text);
            Properties.Settings.Default.DirectEchoTimeout = Int32.Parse(this.diEchTi.Text);
            Properties.Settings.Default.BroadcastAddress = this.brAd.Text;
            // Save persists the values beyond this process; without it, the assignments above
            // would be lost when the application exits.
            Properties.Settings.Default.Save();
            this.Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape acts exactly like Cancel, and the null arguments are not read.
                this.Cancel_Click(null, null);
            }
        }

        private void Broadcast_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An index of -1 occurs when the constructor or setDefaultValues_Click clears the
            // selection; returning leaves brAd as it is.
            if (this.broadcastAddress.SelectedIndex < 0)
                return;
            // Copies the chosen interface's broadcast address into the text box. Typing in the box
            // does not change the combo selection.
            this.brAd.Text = this.broadcasts[this.broadcastAddress.SelectedIndex];
        }
    }
}
