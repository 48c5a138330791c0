using Caliburn.Micro;
using Unmined.WpfApp.Styles;

namespace Unmined.WpfApp.Screens.MapTools
{
    public class MapStylesViewModel : Screen
    {
    }
}
