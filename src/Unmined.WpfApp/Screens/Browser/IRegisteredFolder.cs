/*
 * Pairs a folder's display name with its path name.
 */
namespace Unmined.WpfApp.Screens.Browser
{
    public interface IRegisteredFolder
    {
        string DisplayName { set; get; }
        string PathName { get; set; }
    }
}
