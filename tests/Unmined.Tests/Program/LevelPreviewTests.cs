using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using Unmined.WpfApp.Screens.LevelPreview;
using Unmined.WpfControls.Map.Infrastructure;
using Xunit;

namespace Unmined.Tests.Program
{
    // The level preview cannot be composed under Mono (MEF reads its key handler's WPF signature, and its map
    // set-up names the map view, whose fields are WPF types): its go-to box is driven here on a plain map.
    public class LevelPreviewTests
    {
        /// <summary>
        /// A chunk or region goes to its centre, and a block goes to the point as given. "c 2 -3"
        /// gives 2×16+8 = 40 and -3×16+8 = -40. "r -1 1" gives -1×512+256 = -256 and 1×512+256 =
        /// 768. Empty, short or non-numeric text leaves the map at (1, 1).
        /// </summary>
        [Theory]
        [InlineData("100 -200", 100, -200)]
        [InlineData(" c 2 -3 ", 40, -40)]
        [InlineData("r -1 1", -256, 768)]
        [InlineData("", 1, 1)]
        [InlineData("c 1", 1, 1)]
        [InlineData("x z", 1, 1)]
        public void GoToLocationMovesTheMapToABlockChunkOrRegion(string text, double x, double z)
        {
            var preview = new LevelPreviewViewModel { Map = new PlainMap { ContentLocation = new Point(1, 1) }, GoToLocationText = text };

            preview.GoToLocation();

            Assert.Equal(new Point(x, z), preview.Map.ContentLocation);
        }

        /// <summary>
        /// This IMap has no view. It keeps no change handlers and computes ContentViewport afresh
        /// on each read.
        /// </summary>
        private class PlainMap : IMap
        {
            public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }

            public Point ContentLocation { get; set; }
            public int ZoomLevel { get; set; }
            public int MinZoomLevel { get; set; }
            public int MaxZoomLevel { get; set; }
            public Size ViewportSize { get; set; }
            public ContentViewport ContentViewport
            {
                get { return new ContentViewport(ContentLocation, ZoomLevel, ViewportSize); }
            }
            public Point FocusContentLocation { get; set; }
            public Point ClickContentLocation { get; set; }
            public ObservableCollection<Layer> Layers { get; } = new ObservableCollection<Layer>();
        }
    }
}
