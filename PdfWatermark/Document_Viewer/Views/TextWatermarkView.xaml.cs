/*
 * Hosts the text watermark editor, binds it to a new TextWatermarkViewModel, and filters
 * keystrokes in its numeric boxes before they reach the text. Each filter builds the text that
 * would result from replacing the current selection with the typed characters, then cancels the
 * input when that text is out of range. One filter accepts whole numbers from -100 to 100,
 * including a lone minus sign, and the degree filter accepts 0 to 360.
 */
using Document_Viewer.ViewModels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Document_Viewer.Views
{
    public partial class TextWatermarkView : UserControl
    {
        public TextWatermarkView()
        {
            try
            {
                InitializeComponent();
                this.DataContext = new TextWatermarkViewModel();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error opening text watermark: " + ex.Message, "Error",
                                MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

       

        /// <summary>
        /// The checks run in order and the first failing one rejects the input; setting e.Handled
        /// to true stops the typed text from reaching the box.
        /// </summary>
        private void NumericTextBox_PreviewTextInput(
     object sender,
     TextCompositionEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox == null) return;

            // Allow digits and '-' character only
            if (!e.Text.All(char.IsDigit) && e.Text != "-")
            {
                e.Handled = true;
                return;
            }

            // Allow '-' only at the beginning
            if (e.Text == "-" && textBox.SelectionStart != 0)
            {
                e.Handled = true;
                return;
            }

            // Prevent more than one '-'
            if (e.Text == "-" && textBox.Text.Contains("-"))
            {
                e.Handled = true;
                return;
            }

            // Construct expected result
            string newText = textBox.Text
                .Remove(textBox.SelectionStart, textBox.SelectionLength)
                .Insert(textBox.SelectionStart, e.Text);

            // Allow standalone '-'
            if (newText == "-") return;

            // Validate range (-100 to 100)
            if (int.TryParse(newText, out int value))
            {
                // newText is the box text with the selection replaced by the input. With the caret
                // after "10", typing "5" gives "105", which is over 100 and rejected, while typing
                // "-" at the start of "5" gives "-5", which is kept.
                if (value < -100 || value > 100)
                {
                    e.Handled = true;
                }
            }
            else
            {
                // Reached when the text is not a whole number, for example non-ASCII digits that
                // char.IsDigit accepts but int.TryParse rejects.
                e.Handled = true;
            }
        }
        private void NumericTextBox_PreviewTextInput_degree(
      object sender,
      TextCompositionEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox == null) return;

            // Allow only digits
            if (!e.Text.All(char.IsDigit))
            {
                e.Handled = true;
                return;
            }

            // Construct expected result
            string newText = textBox.Text
                .Remove(textBox.SelectionStart, textBox.SelectionLength)
                .Insert(textBox.SelectionStart, e.Text);

            // Allow empty string (e.g., during edit)
            if (string.IsNullOrEmpty(newText))
            {
                e.Handled = false;
                return;
            }

            // Validate range (0–360)
            if (int.TryParse(newText, out int value))
            {
                // Typing "9" after "36" gives "369" and is blocked, while "0" gives "360" and is
                // allowed; no minus sign can get through, so the lower bound is 0.
                e.Handled = value > 360;
            }
            else
            {
                e.Handled = true;
            }
        }
    }
}
