/*
 * Wraps a user-registered folder as a browser tree node, using the folder's path as the node path
 * and its stored display name as the label.
 */
namespace Unmined.WpfApp.Screens.Browser.BrowserItems
{
    public class RegisteredFolderBrowserItem : FolderBrowserItem
    {
        public RegisteredFolderBrowserItem(IRegisteredFolder folder): base(folder.PathName)
        {
            Folder = folder;
        }

        public IRegisteredFolder Folder { get; private set; }

        public override string GetDisplayName()
        {
            return Folder.DisplayName;
        }
    }
}
