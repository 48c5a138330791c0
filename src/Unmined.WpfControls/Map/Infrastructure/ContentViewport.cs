/*
 * An immutable snapshot that maps between viewport pixels and content units. ContentLocation is
 * the content point drawn at the centre of the viewport, and one content unit spans 2^ZoomLevel
 * pixels. An empty viewport size gives empty rectangles.
 */
using System;
using System.Windows;

namespace Unmined.WpfControls.Map.Infrastructure
{
    public struct ContentViewport
    {
        private readonly Size _viewportSize;

        public ContentViewport(Point contentLocation, int zoomLevel, Size viewportSize)
        {
            ContentLocation = contentLocation;
            ZoomLevel = zoomLevel;
            _viewportSize = viewportSize;
        }

        public Point ContentLocation { get; }

        public int ZoomLevel { get; }

        public double Scale
        {
            // Zoom -2 gives a scale of 0.25, and zoom 3 gives 8.
            get { return Math.Pow(2, ZoomLevel); }
        }

        public Rect ViewportRect
        {
            get { return _viewportSize.IsEmpty ? Rect.Empty : new Rect(_viewportSize); }
        }

        public Rect ContentRect
        {
            get
            {
                return _viewportSize.IsEmpty
                    ? Rect.Empty
                    : new Rect(ViewportToContent(new Point(0, 0)), ViewportToContent(new Point(_viewportSize.Width, _viewportSize.Height)));
            }
        }

        public Point ViewportToContent(Point point)
        {
            // Example: with an 800x600 viewport, location (100, 50) and zoom 1, pixel (0, 0) maps
            // to (100 - 400/2, 50 - 300/2) = (-100, -100).
            return new Point(
                ContentLocation.X + (point.X - _viewportSize.Width / 2) / Scale,
                ContentLocation.Y + (point.Y - _viewportSize.Height / 2) / Scale);
        }

        public Point ContentToViewport(Point point)
        {
            // This is the inverse of ViewportToContent.
            return new Point(
                (point.X - ContentLocation.X) * Scale + _viewportSize.Width / 2,
                (point.Y - ContentLocation.Y) * Scale + _viewportSize.Height / 2);
        }
    }
}
