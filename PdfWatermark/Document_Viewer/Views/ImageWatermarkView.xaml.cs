/*
 * Code-behind for the image watermark settings control: it sets a new ImageWaterMarkViewModel as
 * the data context and screens keystrokes in its numeric boxes. Both preview handlers work out
 * what the text would be once the keystroke replaces the selection and cancel the input through
 * Handled when that text breaks the limit, which is -100 to 100 with an optional leading minus for
 * one handler and 0 to 360 with digits only for the other.
 */
using Document_Viewer.ViewModels;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace Document_Viewer.Views
{
    public partial class ImageWatermarkView : UserControl
    {
        public ImageWatermarkView()
        {
            InitializeComponent();
            DataContext = new ImageWaterMarkViewModel();
        }
        /// <summary>
        /// A minus passes only at the start of an empty-of-minus box. For example, caret at 0 in
        /// "20" accepts "-", giving "-20", while typing "1" after "100" gives "1001" and is
        /// cancelled.
        /// </summary>
        private void NumericTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (sender is not TextBox textBox) return;
            if (!e.Text.All(char.IsDigit) && e.Text != "-")
            {
                e.Handled = true;
            }

            else if (e.Text == "-" && textBox.SelectionStart != 0)
            {
                e.Handled = true;
            }
            else if (e.Text == "-" && textBox.Text.Contains("-"))
            {
                e.Handled = true;
            }
            else
            {
                var newText = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength)
                                  .Insert(textBox.SelectionStart, e.Text);
                // A bare "-" cannot be parsed, so it is allowed through here so that the user can
                // go on to type a negative number.
                if (newText == "-") return;
                if (int.TryParse(newText, out int value))
                {
                    if (value < -100 || value > 100)
                    {
                        e.Handled = true;
                    }
                }
                else
                {
                    e.Handled = true;
                }
            }


        }
        /// <summary>
        /// Signs are refused outright, so only values from 0 up are possible.
        /// </summary>
        private void NumericTextBox_PreviewTextInput_degree(object sender, TextCompositionEventArgs e)
        {
            if (sender is not TextBox textBox) return;
            if (!e.Text.All(char.IsDigit))
            {
                e.Handled = true;
            }
            else
            {
                var newText = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength)
                                  .Insert(textBox.SelectionStart, e.Text);
                if (string.IsNullOrEmpty(newText))
                {
                    e.Handled = false;
                    return;
                }

                if (int.TryParse(newText, out int value))
                {
                    // With "35" in the box, typing "9" gives "359" and passes; "36" followed by
                    // "1" gives "361" and is cancelled.
                    e.Handled = value > 360;
                }
                else
                {
                    e.Handled = true;
                }
            }
        }
    }

}
