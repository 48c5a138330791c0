using System.Collections.Generic;
using System.ComponentModel;

namespace Unmined.Core.Instance
{
    /// <summary>Where the map is cut: created through the factory.</summary>
    public interface ISlicerSettings : INotifyPropertyChanged
    {
        int MaxY { get; set; }

        bool UseUndergroundXRay { get; set; }
    }

    /// <summary>How the map is drawn: created through the factory.</summary>
    public interface IRendererSettings : INotifyPropertyChanged
    {
        bool HighlightMode { get; set; }

        bool NightMode { get; set; }

        bool DarkUnderground { get; set; }
    }

    /// <summary>The block filter: blocks matched by an enabled item are hidden while the filter is enabled.</summary>
    public interface IBlockFilterOptions : INotifyPropertyChanged
    {
        bool IsEnabled { get; set; }

        ICollection<IBlockFilterItem> Items { get; set; }
    }

    /// <summary>One block filter: each line of the filter text is a block id or a #tag.</summary>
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
