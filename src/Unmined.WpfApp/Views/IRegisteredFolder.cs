/*
 * Pairs a folder's display name with its path name, for views.
 */
namespace Unmined.WpfApp.Views
{
    public interface IRegisteredFolder
    {
        string DisplayName { get; set; }
        string PathName { get; set; }
    }
}
