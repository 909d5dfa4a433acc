// Replaces the maker's digital display control for the precision resistor panel: a TextBox in a Grid.
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Pickering.Lxi.SFP.Components
{
    /// <summary>
    /// Shows a value through FormatString; where it is not read-only the user types a number and Enter (or leaves the box).
    /// </summary>
    public class DigitalText : UserControl
    {
        private readonly TextBox textBox;
        private string formatString = "{0}";

        /// <summary>
        /// Dependency Property for FirstEditableValue, NaN shows nothing.
        /// </summary>
        public static readonly DependencyProperty FirstEditableValueDP = DependencyProperty.Register("FirstEditableValue", typeof(double), typeof(DigitalText),
            new FrameworkPropertyMetadata(double.NaN, OnFirstEditableValueChanged));

        /// <summary>
        /// Grid holding the TextBox that shows and takes the text, as its first child.
        /// </summary>
        public readonly Grid textBoxGrid;

        public DigitalText()
        {
            textBox = new TextBox { FontFamily = new FontFamily("Consolas"), FontSize = 16, MinWidth = 30, TextAlignment = TextAlignment.Right };
            textBox.KeyDown += textBox_KeyDown;
            textBox.LostKeyboardFocus += textBox_LostKeyboardFocus;
            textBoxGrid = new Grid { Focusable = true };
            textBoxGrid.Children.Add(textBox);
            Content = textBoxGrid;
            ShowValue();
        }

        public double FirstEditableValue
        {
            get { return (double)GetValue(FirstEditableValueDP); }
            set { SetValue(FirstEditableValueDP, value); }
        }

        /// <summary>
        /// Composite format string of the text shown, with FirstEditableValue as its argument.
        /// </summary>
        public string FormatString
        {
            get
            {
                return formatString;
            }
            set
            {
                formatString = value;
                ShowValue();
            }
        }

        public bool IsReadOnly
        {
            get { return textBox.IsReadOnly; }
            set { textBox.IsReadOnly = value; }
        }

        /// <summary>
        /// Returns the power of ten of the last significant digit of the value (0.125 gives -3, 10 gives 1).
        /// </summary>
        public int determineWeightOfMostPreciseDigit(double value)
        {
            decimal digits = Math.Abs((decimal)value);
            int weight = 0;
            if (digits == 0)
                return 0;

            while (digits % 1 != 0)
            {
                digits *= 10;
                weight--;
            }
            while (digits % 10 == 0)
            {
                digits /= 10;
                weight++;
            }
            return weight;
        }

        private static void OnFirstEditableValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DigitalText)d).ShowValue();
        }

        private string FormattedValue()
        {
            return string.Format(CultureInfo.CurrentCulture, formatString, double.IsNaN(FirstEditableValue) ? (object)string.Empty : FirstEditableValue);
        }

        private void ShowValue()
        {
            textBox.Text = FormattedValue();
        }

        /// <summary>
        /// Takes the number typed in; text with no number puts the shown value back.
        /// </summary>
        private void Commit()
        {
            if (IsReadOnly || textBox.Text == FormattedValue())
                return;

            double value;
            Match number = Regex.Match(textBox.Text, @"[-+]?\d[\d.,]*");
            if (number.Success && double.TryParse(number.Value, NumberStyles.Number, CultureInfo.CurrentCulture, out value))
                FirstEditableValue = value;
            ShowValue();
        }

        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                Commit();
        }

        private void textBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            Commit();
        }
    }
}
