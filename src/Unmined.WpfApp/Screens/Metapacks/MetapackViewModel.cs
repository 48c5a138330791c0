/*
 * Hosts two tabs for one metapack, Info and Blocks, with Blocks active first. OnInitialize creates
 * both children and hands each the current Metapack. Later Metapack changes are forwarded to both,
 * but only once Blocks exists; before initialization neither child has been created.
 */
using Caliburn.Micro;
using Unmined.Core.Metapacks;

namespace Unmined.WpfApp.Screens.Metapacks
{
	public class MetapackViewModel : Conductor<Screen>.Collection.OneActive
	{
		private IMetapack _metapack;


		public MetapackBlocksViewModel Blocks { get; set; }
		
		public MetapackInfoViewModel Info { get; set; }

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

		public override void NotifyOfPropertyChange(string propertyName = null)
		{
			base.NotifyOfPropertyChange(propertyName);

			if (propertyName == "Metapack" && Blocks != null)
			{
				Blocks.Metapack = Metapack;
				Info.Metapack = Metapack;
			}
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();

			Info = IoC.Get<MetapackInfoViewModel>();
			Info.Metapack = Metapack;
			Items.Add(Info);

			Blocks = IoC.Get<MetapackBlocksViewModel>();
			Blocks.Metapack = Metapack;
			Items.Add(Blocks);

			ActiveItem = Blocks;
		}
	}
}
