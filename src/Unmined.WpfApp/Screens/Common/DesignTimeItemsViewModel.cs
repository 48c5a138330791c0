/*
 * Closes the generic ItemsViewModel over int, giving a concrete parameterless type.
 */
namespace Unmined.WpfApp.Screens.Common
{
    public class DesignTimeItemsViewModel : ItemsViewModel<int>
    {
    }
}
