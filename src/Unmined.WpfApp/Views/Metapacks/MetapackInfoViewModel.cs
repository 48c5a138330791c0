/*
 * Holds the metapack shown on a screen captioned "Pack" and raises a change event only when a
 * different pack object is assigned.
 */
using Caliburn.Micro;
using Unmined.Core.Metapacks;

namespace Unmined.WpfApp.Views.Metapacks
{
    public sealed class MetapackInfoViewModel : Screen
    {
        private IMetapack _metapack;

        public MetapackInfoViewModel() {
            this.DisplayName = "Pack";
        }

        public IMetapack Metapack {
            get { return _metapack; }
            set {
                if (Equals(value, _metapack)) {
                    return;
                }
                _metapack = value;
                NotifyOfPropertyChange(() => Metapack);
            }
        }
    }
}
