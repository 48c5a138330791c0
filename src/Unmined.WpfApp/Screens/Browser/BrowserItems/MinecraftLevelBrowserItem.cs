/*
 * Represents a Minecraft world folder in the browser tree. Selecting it yields a level view bound
 * to the folder path. Its children are one sub-item per dimension, built only when the world has
 * more than one dimension.
 */
using System.Linq;
using Caliburn.Micro;
using Unmined.Minecraft.World;
using Unmined.WpfApp.Screens.LevelPreview;

namespace Unmined.WpfApp.Screens.Browser.BrowserItems
{
    public class MinecraftLevelBrowserItem : FolderBrowserItem
    {
        public MinecraftLevelBrowserItem(string fullPathName): base(fullPathName)
        {
            SortGroup = -1;
        }

        public override Screen GetViewModel()
        {
            LevelViewModel viewModel = IoC.Get<LevelViewModel>();
            viewModel.PathName = FullPathName;
            return viewModel;
        }

        public override void RefreshItems()
        {
            Items.Clear();

            string[] dimensionIds = World.EnumDimensionIds(FullPathName).ToArray();
            // With one dimension or none, the item keeps no children, and the level view picks its
            // dimension itself.
            if (dimensionIds.Length <= 1)  // no need to create dimension sub-items?
                return;

            foreach (string dimensionId in dimensionIds)
                Items.Add(new MinecraftDimensionBrowserItem(FullPathName, dimensionId));
        }
    }
}
