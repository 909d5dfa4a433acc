using SFPTemplate;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace SFPParentWindow
{
    public partial class About : Window
    {
        private SupportedCards supportedCards;
        /// <summary>
        /// Set by a left press on the logo and cleared when the pointer leaves, so a release that
        /// comes after leaving the logo does not open the page.
        /// </summary>
        private bool mouseLeftButtonDownAndStillInLogo;
        
        public About(SupportedCards supportedCards, string SFPcontentVersion, System.Windows.Media.ImageSource ico, string title)
        {
            this.InitializeComponent();
            this.supportedCards = supportedCards;
            this.Icon = ico;
            // Appends the product title, after a space, to the title defined in XAML.
            this.Title += " " + title;
            this.lblProductName.Content = title;
            // The executing assembly must declare an AssemblyCopyrightAttribute; indexing [0]
            // throws if the array is empty.
            this.lblCopyright.Content = ((AssemblyCopyrightAttribute) Assembly.GetExecutingAssembly().GetCustomAttributes(typeof (AssemblyCopyrightAttribute), false)[0]).Copyright;
            this.versionSFP.Content = SFPcontentVersion;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            foreach (SupportedCardInfo supportedCard in this.supportedCards.Cards)
            {
                // Adds one line per card in the form "FullModel: Description".
                this.supportedCardModels.Text += supportedCard.FullModel + ": " + supportedCard.Description + Environment.NewLine;
            }

            // Lists only assemblies already loaded into the current application domain when the
            // window loads.
            foreach (Assembly assembly in Thread.GetDomain().GetAssemblies())
            {
                this.usedAssemblies.Text += assembly.FullName + Environment.NewLine;
            }
        }

        private void logo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.mouseLeftButtonDownAndStillInLogo = true;
        }

        private void logo_MouseLeave(object sender, MouseEventArgs e)
        {
            this.mouseLeftButtonDownAndStillInLogo = false;
        }

        private void logo_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!this.mouseLeftButtonDownAndStillInLogo)
                return;
            try
            {
                // Process.Start passes the address to the shell; a failure is reported rather than
                // thrown.
                Process.Start(Properties.Resources.PickeringHomePage);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void systemInfo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start("msinfo32");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void emailHyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The mailto: prefix makes the shell open the default mail client addressed to the
                // support email resource.
                Process.Start("mailto:" + Properties.Resources.PickeringSupportEmail);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
