/*
 * Modal prompt that asks for the password of a named file and is owned by the main window. OK
 * copies the PasswordBox contents into Password and sets DialogResult true, while Cancel sets it
 * false and leaves Password empty.
 */
using System.Windows;

namespace Document_Viewer.Views
{
    public partial class PasswordProtect : Window
    {
        public string Password { get; private set; } = string.Empty;

        public PasswordProtect(string fileName)
        {
            InitializeComponent();

            this.Owner = Application.Current.MainWindow;

            FileNameText.Text = fileName;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            Password = PstPasswordBox.Password;
            DialogResult = true;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
