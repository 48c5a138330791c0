/*
 * Option interfaces for slicing, rendering, block filtering and block finding, each raising
 * PropertyChanged so listeners see edits. Instances come from the factory, as ProjectDimension
 * does for ISlicerSettings and UnminedInstance for IRendererSettings.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Unmined.Core.Instance
{
    public interface ISlicerSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// ProjectDimension sets this to 255 on creation.
        /// </summary>
        int MaxY { get; set; }

        bool UseUndergroundXRay { get; set; }
    }

    public interface IRendererSettings : INotifyPropertyChanged
    {
        bool HighlightMode { get; set; }

        bool NightMode { get; set; }

        bool DarkUnderground { get; set; }
    }

    public interface IBlockFilterOptions : INotifyPropertyChanged
    {
        bool IsEnabled { get; set; }

        ICollection<IBlockFilterItem> Items { get; set; }
    }

    // Each line of the filter text is a block id or a #tag.
    public interface IBlockFilterItem : INotifyPropertyChanged
    {
        string DisplayName { get; set; }

        string FilterText { get; set; }

        bool IsEnabled { get; set; }
    }

    public interface IBlockFinderOptions : INotifyPropertyChanged
    {
        ICollection<IBlockFinderItem> Items { get; set; }
    }

    public interface IBlockFinderItem : INotifyPropertyChanged
    {
    }
}
