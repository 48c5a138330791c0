/*
 * Code-behind for the shell window; it only loads its XAML.
 */
using System.Windows;

namespace Unmined.WpfApp.Screens
{
    public partial class ShellView : Window
    {
        public ShellView()
        {
            InitializeComponent();
        }
    }
}
