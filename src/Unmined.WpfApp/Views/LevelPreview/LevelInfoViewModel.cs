/*
 * Exposes one World as a bindable property on a Screen, notifying views when a different instance
 * is assigned.
 */
using Caliburn.Micro;
using Unmined.Minecraft.World;

namespace Unmined.WpfApp.Views.LevelPreview
{
    public class LevelInfoViewModel : Screen
    {
        #region (public) Properties

        #region (public) Auto properties

        #region World

        private World _world;

        public World World
        {
            get
            {
                return _world;
            }
            set
            {
                // Static Equals tolerates null and defers to World's own equality, so assigning an
                // equal object raises no notification.
                if (Equals(value, _world)) return;
                _world = value;
                NotifyOfPropertyChange(() => World);
            }
        }

        #endregion

        #endregion

        #endregion
    }
}
