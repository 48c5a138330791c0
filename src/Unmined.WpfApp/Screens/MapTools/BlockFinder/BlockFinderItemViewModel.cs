/*
 * A screen that carries a single block finder item and adds no behavior of its own.
 */
using Caliburn.Micro;
using Unmined.Core.Instance;

namespace Unmined.WpfApp.Screens.MapTools.BlockFinder
{
    public class BlockFinderItemViewModel : Screen
    {
        #region Properties

        public IBlockFinderItem BlockFinderItem { get; set; }

        #endregion Properties
    }
}
