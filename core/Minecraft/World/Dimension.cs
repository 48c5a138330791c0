/*
 * Serves the regions of one folder of r.X.Z.mca files and lets callers pin areas in memory.
 * HoldArea and ReleaseArea keep a count per region under a lock on _holds. The first hold on an
 * existing file loads it whole, and while it is held, GetRegion, GetRegionTimestamp and HasRegion
 * answer from that copy. A region that is not held is opened afresh on each GetRegion call, which
 * reads only its header. BoundsRegionRect rescans the folder on every read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Unmined.Minecraft.Geometry;

namespace Unmined.Minecraft.World
{
    public class Dimension : IHaveRegions<IRegion>, ICache
    {
        private readonly string _regionFolder;
        private readonly Dictionary<RegionPoint, Hold> _holds = new Dictionary<RegionPoint, Hold>();

        public Dimension(string regionFolder)
        {
            _regionFolder = regionFolder;
        }

        public RegionRect BoundsRegionRect
        {
            get
            {
                // A name must split into exactly four dot-separated parts ending in mca, and both
                // coordinates go through int.Parse, which throws on non-numeric text.
                var points = Directory.EnumerateFiles(_regionFolder, "r.*.*.mca")
                    .Select(file => Path.GetFileName(file).Split('.'))
                    .Where(parts => parts.Length == 4 && parts[3] == "mca")
                    .Select(parts => new RegionPoint(int.Parse(parts[1]), int.Parse(parts[2])))
                    .ToList();
                // Right and bottom are one past the last region: files r.-1.0.mca and r.2.3.mca
                // give left -1, top 0, right 3 and bottom 4.
                return points.Count == 0
                    ? RegionRect.Empty
                    : RegionRect.FromLtrb(points.Min(p => p.X), points.Min(p => p.Z), points.Max(p => p.X) + 1, points.Max(p => p.Z) + 1);
            }
        }

        public IRegion GetRegion(RegionPoint regionLocation)
        {
            var held = GetHeld(regionLocation);
            if (held != null)
                return held;
            var path = GetPath(regionLocation);
            return File.Exists(path) ? new Region(regionLocation, path, false) : null;
        }

        public DateTime GetRegionTimestamp(RegionPoint regionLocation)
        {
            var held = GetHeld(regionLocation);
            if (held != null)
                return held.Timestamp;
            var path = GetPath(regionLocation);
            // DateTime.MinValue marks a region that has no file.
            return File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
        }

        public bool HasRegion(RegionPoint regionLocation)
        {
            return GetHeld(regionLocation) != null || File.Exists(GetPath(regionLocation));
        }

        public void HoldArea(BlockRect blockRect)
        {
            lock (_holds)
            {
                foreach (var point in GetRegionPoints(blockRect))
                {
                    if (!_holds.TryGetValue(point, out var hold))
                        _holds.Add(point, hold = new Hold());
                    // The count goes up even when no file exists yet; a later HoldArea loads the
                    // file if it has appeared by then.
                    hold.Count++;
                    var path = GetPath(point);
                    if (hold.Region == null && File.Exists(path))
                        hold.Region = new Region(point, path, true);
                }
            }
        }

        public void ReleaseArea(BlockRect blockRect)
        {
            lock (_holds)
            {
                foreach (var point in GetRegionPoints(blockRect))
                {
                    // Points without a hold are ignored, and a region is dropped only when its
                    // count falls to zero, so each HoldArea needs a ReleaseArea over the same
                    // rectangle.
                    if (_holds.TryGetValue(point, out var hold) && --hold.Count == 0)
                        _holds.Remove(point);
                }
            }
        }

        private Region GetHeld(RegionPoint regionLocation)
        {
            lock (_holds)
                return _holds.TryGetValue(regionLocation, out var hold) ? hold.Region : null;
        }

        private string GetPath(RegionPoint regionLocation)
        {
            return Path.Combine(_regionFolder, "r." + regionLocation.X + "." + regionLocation.Z + ".mca");
        }

        private static IEnumerable<RegionPoint> GetRegionPoints(BlockRect blockRect)
        {
            if (blockRect.IsEmpty)
                yield break;
            var first = blockRect.TopLeft.Region;
            // Right and Bottom are exclusive, so the last region is the one that holds the block
            // just inside them.
            var last = new BlockPoint(blockRect.Right - 1, blockRect.Bottom - 1).Region;
            for (var z = first.Z; z <= last.Z; z++)
                for (var x = first.X; x <= last.X; x++)
                    yield return new RegionPoint(x, z);
        }

        private sealed class Hold
        {
            /// <summary>
            /// Number of HoldArea calls still covering this region; Region stays null if the file
            /// was missing at every one of them.
            /// </summary>
            public int Count;
            public Region Region;
        }
    }
}
