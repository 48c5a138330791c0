/*
 * Code-behind for the browser view; it passes the tree view's selection to the view model, and
 * passes null when the selected node is not a BrowserItem.
 */
using System.Windows;
using System.Windows.Controls;
using Unmined.WpfApp.Screens.Browser.BrowserItems;

namespace Unmined.WpfApp.Screens.Browser
{
    public partial class BrowserView : UserControl
    {
        public BrowserView()
        {
            InitializeComponent();
        }

        private void TreeViewOnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ((BrowserViewModel)DataContext).SelectedItem = e.NewValue as BrowserItem;
        }
    }
}
