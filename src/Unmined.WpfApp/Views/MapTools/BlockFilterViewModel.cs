/*
 * An empty Caliburn.Micro screen with no state or behavior.
 */
using Caliburn.Micro;

namespace Unmined.WpfApp.Views.MapTools
{
	public class BlockFilterViewModel : Screen
	{
		public BlockFilterViewModel()
		{
		}
	}
}
