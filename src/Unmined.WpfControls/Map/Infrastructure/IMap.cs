/*
 * The contract through which layers see and change a map's view: its centre, its zoom and zoom
 * bounds, the viewport size, the ContentViewport snapshot, the focus and click points and the
 * layer list, with changes reported through INotifyPropertyChanged.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace Unmined.WpfControls.Map.Infrastructure
{
    // Content units are blocks; one block is 2^ZoomLevel pixels.
    public interface IMap : INotifyPropertyChanged
    {
        Point ContentLocation { get; set; }

        int ZoomLevel { get; set; }

        int MinZoomLevel { get; set; }

        int MaxZoomLevel { get; set; }

        Size ViewportSize { get; set; }

        ContentViewport ContentViewport { get; }

        Point FocusContentLocation { get; set; }

        Point ClickContentLocation { get; set; }

        ObservableCollection<Layer> Layers { get; }
    }
}
