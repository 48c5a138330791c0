/*
 * Code-behind for the welcome view; when a hyperlink requests navigation, its absolute URI is
 * handed to Process.Start.
 */
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Unmined.WpfApp.Screens
{
    public partial class WelcomeView : UserControl
    {
        public WelcomeView()
        {
            InitializeComponent();
        }

        private void HyperlinkOnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(e.Uri.AbsoluteUri);
        }
    }
}
