/*
 * Empty tab screen whose only content is its "Tags" display name.
 */
using Caliburn.Micro;

namespace Unmined.WpfApp.Views.Metapacks
{
    public sealed class MetapackTagsViewModel : Caliburn.Micro.Screen
    {
        public MetapackTagsViewModel()
        {
            DisplayName = "Tags";
        }
    }
}
