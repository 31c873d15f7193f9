/*
 * Code-behind for a user control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Document_Viewer.Views
{
    public partial class AllFilesTypes : UserControl
    {
        public AllFilesTypes()
        {
            InitializeComponent();
        }
    }  
}
