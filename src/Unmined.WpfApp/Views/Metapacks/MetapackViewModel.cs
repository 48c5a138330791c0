/*
 * Holds the tabs for one metapack. OnInitialize creates an info screen and a blocks screen, adds
 * both as items and activates the blocks screen. Later changes to Metapack are pushed to both
 * children. Before initialization the value is only stored and is handed over when the children
 * are created.
 */
using Caliburn.Micro;
using Unmined.Core.Metapacks;

namespace Unmined.WpfApp.Views.Metapacks
{
    public class MetapackViewModel : Caliburn.Micro.Conductor<Caliburn.Micro.Screen>.Collection.OneActive
    {
        #region Private Fields

        private IMetapack _metapack;

        #endregion

        #region Public Properties

        public MetapackBlocksViewModel Blocks { get; set; }

        public MetapackInfoViewModel Info { get; set; }

        public IMetapack Metapack
        {
            get { return _metapack; }
            set
            {
                if (Equals(value, _metapack))
                {
                    return;
                }
                _metapack = value;
                NotifyOfPropertyChange(() => Metapack);
            }
        }

        #endregion

        #region Public Methods

        public override void NotifyOfPropertyChange(string propertyName = null)
        {
            base.NotifyOfPropertyChange(propertyName);
            if (propertyName == "Metapack")
            {
                // Both children are created together in OnInitialize, so checking Blocks for null
                // also covers Info. Before initialization, Info is null too.
                if (Blocks != null)
                {
                    Blocks.Metapack = Metapack;
                    Info.Metapack = Metapack;
                }
            }
        }

        #endregion

        #region Protected Methods

        protected override void OnInitialize()
        {
            base.OnInitialize();
            Info = IoC.Get<MetapackInfoViewModel>();
            Info.Metapack = Metapack;
            // Info is added before Blocks, so it is the first item, but Blocks is made the active
            // one.
            Items.Add(Info);

            Blocks = IoC.Get<MetapackBlocksViewModel>();
            Blocks.Metapack = Metapack;
            Items.Add(Blocks);
            ActiveItem = Blocks;
        }

        #endregion
    }
}
