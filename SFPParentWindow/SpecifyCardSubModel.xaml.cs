using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace SFPParentWindow
{
    /// <summary>
    /// Lets the user choose the full model of a card that matches several supported models.
    /// </summary>
    public partial class SpecifyCardSubModel : Window
    {
        public SpecifyCardSubModel(List<string> fullModels, ImageSource ico)
        {
            this.InitializeComponent();
            this.Icon = ico;
            this.cardModels.ItemsSource = fullModels;
            // Preselecting the first item keeps SelectedCardModel non-null; with an empty list it
            // stays null.
            this.cardModels.SelectedIndex = 0;
        }

        /// <summary>
        /// The full model chosen; the first one until the user chooses another.
        /// </summary>
        public string SelectedCardModel
        {
            get { return (string)this.cardModels.SelectedItem; }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult is left unset, so ShowDialog returns false even after OK; callers must
            // read SelectedCardModel instead.
            this.Close();
        }
    }
}
