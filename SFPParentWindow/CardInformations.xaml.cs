/*
 * Shows one card model and its description, taken from the first entry in the supported list whose
 * FullModel equals the model string. If no entry matches, the description keeps its XAML value.
 * The support link starts a web page and reports any launch error in a message box.
 */
using SFPTemplate;
using System;
using System.Diagnostics;
using System.Windows;

namespace SFPParentWindow
{
    public partial class CardInformations : Window
    {
        public CardInformations(SupportedCards supportedCards, string cardModel, System.Windows.Media.ImageSource ico)
        {
            this.InitializeComponent();
            this.Icon = ico;
            this.lblCardModel.Content = cardModel;
            for (int index = 0; index < supportedCards.Cards.Count; ++index)
            {
                // This is an exact, case-sensitive string comparison, and the first match ends the
                // constructor.
                if (supportedCards.Cards[index].FullModel == cardModel)
                {
                    this.txtblckDescription.Text = supportedCards.Cards[index].Description;
                    return;
                }
            }
        }

        private void lblSupport_LinkClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start("http://www.instrument-vendor.example/support.html");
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
