/*
 * Runs the LXI search with the broadcast settings as soon as the window is built, so construction
 * waits until Search returns, then shows the answers in a list. OK stores the picked address in
 * IPStr and closes the dialog with a true result.
 */
using Pickering.Lxi.Communication;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace SFPParentWindow
{
    /// <summary>
    /// Lists the LXI devices that answered the search and lets the user pick one.
    /// </summary>
    public partial class SearchLxi : Window
    {
        public SearchLxi(ImageSource ico)
        {
            this.InitializeComponent();
            this.Icon = ico;

            IList<LxiDevice> devices = LxiDiscovery.Search(Properties.Settings.Default.BroadcastAddress,
                Properties.Settings.Default.BroadcastEchoPort, Properties.Settings.Default.BroadcastEchoTimeout);
            this.foundDevices.ItemsSource = devices;
            // For example, two answers show "2 LXI device(s) answered:".
            this.lblSearchResult.Content = devices.Count == 0 ? "No LXI device answered." : devices.Count + " LXI device(s) answered:";
        }

        /// <summary>
        /// Address of the device picked.
        /// </summary>
        public string IPStr { get; private set; }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected the dialog stays open and IPStr stays null.
            if (this.foundDevices.SelectedItem == null)
                return;
            this.IPStr = ((LxiDevice)this.foundDevices.SelectedItem).Address;
            this.DialogResult = true;
        }
    }
}
