/*
 * Renders a small part of the test world to JPEG tiles under a fresh temp folder and checks which
 * files come out. NewGenerator builds the chain in the order the data flows: a DbStore filled with
 * an area generated from the test chunks, then a SliceStore that is given a slice tile generated
 * from that DbStore, then a MapTileGenerator that reads the slices for zoom levels 0 and 1 and
 * writes the tiles.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Unmined.Core.Export;
using Unmined.Core.Render.Terrain;
using Unmined.Core.Tiles.Db;
using Unmined.Core.Tiles.Slice;
using Unmined.Minecraft.Geometry;
using Xunit;

namespace Unmined.Tests.Core
{
    public class ExportTests
    {
        /// <summary>
        /// The random name gives each test instance its own output folder.
        /// </summary>
        private readonly string _output = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        [Fact]
        public void WritesTheTilesOfEachZoomLevel()
        {
            NewGenerator().RenderTiles(CancellationToken.None);

            // Zoom 0 is expected to give one tile and zoom 1 a 2 × 2 grid, each placed in a
            // subfolder named by its first coordinate. The paths are compared after cutting the
            // output folder and the 7 characters of the tiles segment with its two separators, and
            // after turning backslashes into slashes and sorting ordinally.
            var expected = new[] { "zoom.0/0/tile.0.0.jpg", "zoom.1/0/tile.0.0.jpg", "zoom.1/0/tile.0.1.jpg", "zoom.1/1/tile.1.0.jpg", "zoom.1/1/tile.1.1.jpg" };
            Assert.Equal(expected, Directory.GetFiles(Path.Combine(_output, "tiles"), "*.jpg", SearchOption.AllDirectories)
                .Select(file => file.Substring(_output.Length + 7).Replace('\\', '/')).OrderBy(file => file, StringComparer.Ordinal));
        }

        // Zoom levels 0 and 1 over the slice tile (0, 0) of the test world, held so that the store keeps it.
        private MapTileGenerator NewGenerator()
        {
            var chunkRect = new ChunkRect(0, 0, 16, 16);
            var db = new DbStore();
            db.SetTile(new IntPoint(0, 0), DbAreaGenerator.Generate(chunkRect, TilesTests.Chunks, CancellationToken.None), DateTime.Now);
            var slices = new SliceStore(null);
            slices.HoldArea(chunkRect.ToBlockRect());
            // The slice tile is generated from the DbStore, so the db tile has to be set before
            // this line.
            slices.SetTile(new IntPoint(0, 0), SliceTileGenerator.Generate(chunkRect, db, new SliceTileGeneratorOptions { MaxY = 255 }, CancellationToken.None), DateTime.Now, new byte[0]);
            return new MapTileGenerator(new MapTileGeneratorOptions
            {
                BlockRect = chunkRect.ToBlockRect(),
                MinZoom = 0,
                MaxZoom = 1,
                OutputPath = _output,
                SliceSource = slices,
                RendererOptions = new TerrainRenderOptions()
            });
        }
    }
}
