/*
 * Exposes renderer settings to a map settings view. Assigning a different settings object raises
 * change notification so the bound controls rebind to it.
 */
using Caliburn.Micro;
using Unmined.Core.Instance;

namespace Unmined.WpfApp.Screens.MapTools
{
    public class MapSettingsViewModel : Screen
    {
        private IRendererSettings _renderSettings;

        public IRendererSettings RenderSettings
        {
            get { return _renderSettings; }
            set
            {
                if (Equals(value, _renderSettings)) return;
                _renderSettings = value;
                NotifyOfPropertyChange(() => RenderSettings);
            }
        }
    }
}
