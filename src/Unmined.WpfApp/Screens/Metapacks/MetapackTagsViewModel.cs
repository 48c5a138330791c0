/*
 * Defines a screen titled "Tags" that has no members besides its title.
 */
using Caliburn.Micro;
using Unmined.Core.Metapacks;

namespace Unmined.WpfApp.Screens.Metapacks
{
	public sealed class MetapackTagsViewModel : Screen
	{
		public MetapackTagsViewModel()
		{
			DisplayName = "Tags";
		}
	}
}
