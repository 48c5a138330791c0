/*
 * Closes ItemsViewModel over int as a subclass adding no members.
 */
namespace Unmined.WpfApp.Views.Common
{
    public class DesignTimeItemsViewModel : ItemsViewModel<int>
    {
    }
}
