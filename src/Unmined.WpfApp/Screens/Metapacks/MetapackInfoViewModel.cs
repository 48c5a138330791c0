/*
 * Holds the metapack being edited in the pack info screen, whose tab title is "Pack". Replacing
 * the Metapack object raises a change notification; assigning the same instance again does not.
 */
using Caliburn.Micro;
using Unmined.Core.Metapacks;

namespace Unmined.WpfApp.Screens.Metapacks
{
    /// <summary>
    /// Implements a metapack info editor.
    /// </summary>
    public sealed class MetapackInfoViewModel : Screen
    {
        private IMetapack _metapack;

        public MetapackInfoViewModel()
        {
            DisplayName = "Pack";
        }

        public IMetapack Metapack
        {
            get { return _metapack; }
            set
            {
                if (Equals(value, _metapack)) return;
                _metapack = value;
                NotifyOfPropertyChange(() => Metapack);
            }
        }
    }
}
