/*
 * Caliburn.Micro screen that holds the world being previewed and raises a change notification only
 * when a different world is assigned.
 */
using Caliburn.Micro;

using Unmined.Minecraft.World;

namespace Unmined.WpfApp.Screens.LevelPreview
{
    public class LevelInfoViewModel : Screen
    {
        private World _world;
        public World World
        {
            get { return _world; }
            set
            {
                if (Equals(value, _world))
                    return;
                _world = value;
                NotifyOfPropertyChange(() => World);
            }
        }
    }
}
