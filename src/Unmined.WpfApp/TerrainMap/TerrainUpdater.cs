/*
 * Keeps map tiles current for the block area the view requests, regenerating database tiles from
 * chunk data and slice tiles from those database tiles. Setting RequestedBlockRect holds the
 * covered area in the stores and updates the tile rectangle, which enqueues newly covered tiles
 * and dequeues or cancels tiles that left it. Start launches one ProcessQueue worker per
 * processor; each waits on _lock, takes the queued tile nearest the area's center and runs
 * UpdateTile with the lock released. A tile is rebuilt only when its stored timestamp or its
 * options hash no longer matches, and settings changes rehash the options and re-enqueue every
 * tile. _lock guards all queue and option state and is also the Monitor used to wake workers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Schedulers;
using Unmined.Core.GameRegistry.Blocks;
using Unmined.Core.Instance;
using Unmined.Core.Tiles.Db;
using Unmined.Core.Tiles.Slice;
using Unmined.Minecraft.Geometry;
using Unmined.Minecraft.World;

namespace Unmined.WpfApp.TerrainMap
{
    public class TerrainUpdater
    {
        /// <summary>
        /// Tiles waiting for an update; as a set, enqueueing a tile that is already queued leaves a
        /// single entry.
        /// </summary>
        private readonly HashSet<IntPoint> _tileQueue;
        /// <summary>
        /// Tiles that were picked while another worker was still updating them; they are picked
        /// again only after the main queue empties.
        /// </summary>
        private readonly HashSet<IntPoint> _tileRetryQueue;
        /// <summary>
        /// Tiles being updated right now, each mapped to the source that Dequeue cancels when the
        /// tile leaves the requested area.
        /// </summary>
        private readonly Dictionary<IntPoint, CancellationTokenSource> _tilesInUpdate;
        private readonly TaskScheduler _updateScheduler;
        /// <summary>
        /// Guards both queues, _tilesInUpdate, the hold flags and the options, and is the Monitor
        /// object that workers wait on and that Enqueue and Stop pulse.
        /// </summary>
        private readonly object _lock = new object();
        private bool _holdDb;
        private bool _holdRegions;
        private BlockRect _requestedBlockRect;
        private SliceTileGeneratorOptions _sliceTileGeneratorOptions;
        /// <summary>
        /// SHA-256 of the serialized generator options, stored with every slice tile so a tile made
        /// under other settings is seen as stale.
        /// </summary>
        private byte[] _sliceTileGeneratorOptionsHash;
        /// <summary>
        /// Read by every worker in its loop condition; once true a worker leaves ProcessQueue at
        /// its next check.
        /// </summary>
        private bool _stopped;
        /// <summary>
        /// Tile coordinates covering RequestedBlockRect; assigning it is what drives Enqueue and
        /// Dequeue.
        /// </summary>
        private IntRect _updatingTileRect;

        public TerrainUpdater(IHaveRegions<IRegion> regionSource, IHaveChunks<IChunk> dataSource, DbStore dbStore, SliceStore sliceStore, ISlicerSettings slicerSettings, IBlockFilterOptions blockFilterOptions, IBlockInfoDictionary blockInfoDictionary)
        {
            BlockInfoDictionary = blockInfoDictionary;
            DataSource = dataSource;
            SliceStore = sliceStore;
            SlicerSettings = slicerSettings;
            RegionSource = regionSource;
            DbStore = dbStore;
            BlockFilterOptions = blockFilterOptions;
            _tileQueue = new HashSet<IntPoint>();
            _tilesInUpdate = new Dictionary<IntPoint, CancellationTokenSource>();
            _tileRetryQueue = new HashSet<IntPoint>();
            // Allows as many concurrent tasks as processors, matching the worker count launched in
            // Start, at below-normal thread priority.
            _updateScheduler = new QueuedTaskScheduler(Environment.ProcessorCount, "TerrainUpdater", false, ThreadPriority.BelowNormal);
            // Options and their hash must exist before any tile can be compared or generated.
            GenerateSliceOptions();
        }

        public IBlockFilterOptions BlockFilterOptions { get; private set; }
        public IBlockInfoDictionary BlockInfoDictionary { get; private set; }
        public IHaveChunks<IChunk> DataSource { get; private set; }
        public DbStore DbStore { get; private set; }

        public bool HoldDb
        {
            get { return _holdDb; }
            set
            {
                lock (_lock)
                {
                    if (_holdDb == value)
                        return;
                    _holdDb = value;
                    var requestedBlockRect = RequestedBlockRect;
                    // With no requested area nothing is held yet, so only the flag changes; the
                    // RequestedBlockRect setter reads the flag when an area is later assigned.
                    if (requestedBlockRect.IsEmpty)
                        return;
                    // Uses the same chunk-rounded rectangle as the RequestedBlockRect setter so
                    // each hold is matched by a release of the same area.
                    if (value)
                        DbStore.HoldArea(RequestedBlockRect.ToChunkRect().ToBlockRect());
                    else
                        DbStore.ReleaseArea(RequestedBlockRect.ToChunkRect().ToBlockRect());
                }
            }
        }

        public bool HoldRegions
        {
            get { return _holdRegions; }
            set
            {
                lock (_lock)
                {
                    if (_holdRegions == value)
                        return;
                    _holdRegions = value;
                    var requestedBlockRect = RequestedBlockRect;
                    if (requestedBlockRect.IsEmpty)
                        return;
                    // Same pattern as HoldDb, applied to the region cache.
                    if (value)
                        ((ICache)RegionSource).HoldArea(RequestedBlockRect.ToChunkRect().ToBlockRect());
                    else
                        ((ICache)RegionSource).ReleaseArea(RequestedBlockRect.ToChunkRect().ToBlockRect());
                }
            }
        }
        public IHaveRegions<IRegion> RegionSource { get; private set; }

        public BlockRect RequestedBlockRect
        {
            get { return _requestedBlockRect; }
            set
            {
                lock (_lock)
                {
                    if (_requestedBlockRect == value)
                        return;
                    // The old area is released only after the new one is held, so any overlap
                    // between the two is held by the new call before the old one lets go.
                    var oldBlockRect = _requestedBlockRect;
                    _requestedBlockRect = value;
                    if (!_requestedBlockRect.IsEmpty)
                    {
                        SliceStore.HoldArea(_requestedBlockRect.ToChunkRect().ToBlockRect());
                        if (HoldDb)
                        {
                            DbStore.HoldArea(_requestedBlockRect.ToChunkRect().ToBlockRect());
                        }
                        if (HoldRegions)
                        {
                            (RegionSource as ICache).HoldArea(_requestedBlockRect.ToChunkRect().ToBlockRect());
                        }
                    }
                    // Runs under _lock, which UpdatingTileRect needs because Enqueue pulses the
                    // monitor and Monitor.Pulse throws when the caller does not own the lock.
                    UpdatingTileRect = value.ToIntRect(DbStore.TileSize);
                    if (!oldBlockRect.IsEmpty)
                    {
                        SliceStore.ReleaseArea(oldBlockRect.ToChunkRect().ToBlockRect());
                        if (HoldDb)
                        {
                            DbStore.ReleaseArea(oldBlockRect.ToChunkRect().ToBlockRect());
                        }
                        if (HoldRegions)
                        {
                            (RegionSource as ICache).ReleaseArea(oldBlockRect.ToChunkRect().ToBlockRect());
                        }
                    }
                }
            }
        }
        public SliceStore SliceStore { get; private set; }
        public ISlicerSettings SlicerSettings { get; private set; }
        /// <summary>
        /// Takes no lock itself, so callers must hold _lock. If the rectangle moves one tile to the
        /// right, the tiles of the left column are dequeued (cancelling any running update), the
        /// new right column is enqueued and the shared tiles are left as they are.
        /// </summary>
        protected IntRect UpdatingTileRect
        {
            get { return _updatingTileRect; }
            set
            {
                if (_updatingTileRect == value)
                    return;
                foreach (var oldOutOfRange in _updatingTileRect.EnumPoints().Where(r => !value.Contains(r)))
                    Dequeue(oldOutOfRange);
                var old = _updatingTileRect;
                _updatingTileRect = value;
                foreach (var newInRange in value.EnumPoints().Where(point => !old.Contains(point)))
                    Enqueue(newInRange);
            }
        }

        /// <summary>
        /// UpdateTile copies these into locals and returns early if any is null, so workers still
        /// running after Close skip their tile instead of using a cleared store.
        /// </summary>
        public void Close()
        {
            BlockInfoDictionary = null;
            DataSource = null;
            SliceStore = null;
            SlicerSettings = null;
            RegionSource = null;
            DbStore = null;
        }

        /// <summary>
        /// Re-adds every tile in the requested area, typically after a settings change; UpdateTile
        /// then rebuilds only the tiles whose timestamp or hash differs.
        /// </summary>
        public void EnqueueAll()
        {
            lock (_lock)
            {
                var blockRect = RequestedBlockRect;
                var matchingTileRect = blockRect.ToIntRect(DbStore.TileSize);
                foreach (var t in matchingTileRect.EnumPoints())
                {
                    Enqueue(t);
                }
            }
        }

        /// <summary>
        /// One long-running worker per processor; each stays in ProcessQueue until _stopped is set
        /// and it is woken.
        /// </summary>
        public void Start()
        {
            _stopped = false;
            for (var i = 0; i < Environment.ProcessorCount; i++)
            {
                Task.Factory.StartNew(ProcessQueue, CancellationToken.None, TaskCreationOptions.None, _updateScheduler);
            }

            (SlicerSettings as INotifyPropertyChanged).PropertyChanged += OnSliceOptionsPropertyChanged;
            (BlockFilterOptions as INotifyPropertyChanged).PropertyChanged += OnBlockFilterOptionsPropertyChanged;
        }

        void OnBlockFilterOptionsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            lock (_lock)
            {
                // Regenerate tiles while the filter is enabled or when it has been switched on or off
                var isFilterEnabled = BlockFilterOptions.IsEnabled;
                // Rebuilds while the filter is enabled, or when its enabled state differs from the
                // last generated options; a change made while the filter stays disabled leaves all
                // tiles as they are.
                if (isFilterEnabled || _sliceTileGeneratorOptions.IsFilterEnabled != isFilterEnabled)
                {
                    GenerateSliceOptions();
                    SliceStore.Flush();
                    EnqueueAll();
                }
            }
        }
        
        public void Stop()
        {
            // Set before the pulse so woken workers see it in their loop condition.
            _stopped = true;
            // Assigning a zero rectangle releases the holds on the old area and, through
            // UpdatingTileRect, dequeues its tiles and cancels running updates.
            RequestedBlockRect = new BlockRect(0, 0, 0, 0);
            (SlicerSettings as INotifyPropertyChanged).PropertyChanged -= OnSliceOptionsPropertyChanged;
            (BlockFilterOptions as INotifyPropertyChanged).PropertyChanged -= OnBlockFilterOptionsPropertyChanged;
            // Wakes every waiting worker so each re-checks _stopped and exits.
            lock (_lock) Monitor.PulseAll(_lock);
        }

        /// <summary>
        /// A running update is only cancelled here; its entry stays in _tilesInUpdate until the
        /// worker's finally block removes it.
        /// </summary>
        private void Dequeue(IntPoint tilePoint)
        {
            _tileQueue.Remove(tilePoint);
            CancellationTokenSource cts;
            if (_tilesInUpdate.TryGetValue(tilePoint, out cts))
                cts.Cancel();
        }

        /// <summary>
        /// Caller must hold _lock; Pulse wakes one waiting worker to take the tile.
        /// </summary>
        private void Enqueue(IntPoint tilePoint)
        {
            _tileQueue.Add(tilePoint);
            Monitor.Pulse(_lock);
        }

        /// <summary>
        /// Writes the option values in a fixed order into a memory stream and hashes the bytes, so
        /// a change to MaxY, the x-ray flag, block types, non-covering blocks or filtered blocks
        /// yields a new hash. Changing the write order changes every hash and makes all stored
        /// slice tiles stale.
        /// </summary>
        private void GenerateSliceOptions()
        {
            var options = SliceTileGeneratorOptionsGenerator.Generate(BlockInfoDictionary, SlicerSettings.MaxY, SlicerSettings.UseUndergroundXRay, BlockFilterOptions);
            _sliceTileGeneratorOptions = options;
            var memoryStream = new MemoryStream();
            var binaryWriter = new BinaryWriter(memoryStream);
            binaryWriter.Write(options.MaxY);
            binaryWriter.Write(options.UseUndergroundXRay);
            foreach (var blockType in options.BlockTypes)
                binaryWriter.Write((byte)blockType);
            foreach (var bit in options.NonCoveringBlocks)
                binaryWriter.Write(bit);
            foreach (var filtered in options.FilteredBlocks)
                binaryWriter.Write(filtered);
            binaryWriter.Flush();
            // Rewinds so ComputeHash reads the stream from its first byte.
            memoryStream.Seek(0, SeekOrigin.Begin);
            var sha256 = SHA256.Create();
            _sliceTileGeneratorOptionsHash = sha256.ComputeHash(memoryStream);
        }

        /// <summary>
        /// Any slicer setting change rehashes the options and rechecks every tile in the area.
        /// </summary>
        private void OnSliceOptionsPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            lock (_lock)
            {
                GenerateSliceOptions();
                EnqueueAll();
            }
        }

        private void ProcessQueue()
        {
            lock (_lock)
            {
                // Exits once _stopped is set; otherwise proceeds at once while either queue has
                // items and blocks in Monitor.Wait when both are empty, which releases the lock
                // until a pulse arrives.
                while (!_stopped
                    && ((_tileQueue.Count > 0) || (_tileRetryQueue.Count > 0) || Monitor.Wait(_lock)))
                {
                    // After a wake-up the queues may already be drained by another worker, or the
                    // pulse came from Stop, so the loop re-checks.
                    if ((_tileQueue.Count == 0) && (_tileRetryQueue.Count == 0))
                        continue;
                    var blockRect = _requestedBlockRect;
                    // The center of the requested tile rectangle stands in for the camera
                    // position.
                    var cameraPosition = blockRect.ToIntRect(DbStore.TileSize).Center;
                    // Union puts retry tiles after the sorted queue, so they are chosen only when
                    // _tileQueue is empty. With center (5,5) and queue {(5,6),(9,9)}, (5,6) at
                    // distance 1 wins over (9,9) at about 5.66.
                    var nextTileToUpdate = _tileQueue.OrderBy(point => (point - cameraPosition).Length).Union(_tileRetryQueue).First();
                    _tileQueue.Remove(nextTileToUpdate);
                    // Another worker is still building this tile, so it is parked for retry; when
                    // nothing else is queued the worker waits for a pulse.
                    if (_tilesInUpdate.ContainsKey(nextTileToUpdate))
                    {
                        _tileRetryQueue.Add(nextTileToUpdate);
                        if (_tileQueue.Count == 0)
                            Monitor.Wait(_lock);
                        continue;
                    }
                    _tileRetryQueue.Remove(nextTileToUpdate);
                    // Registered before the lock is released so Dequeue can cancel this update
                    // while it runs.
                    var cts = new CancellationTokenSource();
                    _tilesInUpdate.Add(nextTileToUpdate, cts);
                    try
                    {
                        // The lock is released for the slow tile work so other workers and setters
                        // can proceed, then re-entered in the finally block so the enclosing lock
                        // statement exits a lock that is held.
                        Monitor.Exit(_lock);
                        try
                        {
                            UpdateTile(nextTileToUpdate, cts.Token);
                        }
                        finally
                        {
                            Monitor.Enter(_lock);
                        }
                    }
                    catch (Exception)
                    {
                        // A failed or cancelled update drops the tile without re-queuing it; it is
                        // rebuilt only if it is enqueued again.
                        continue;
                    }
                    finally
                    {
                        // Runs with the lock held again, after success or failure, so the tile can
                        // be picked by later passes.
                        _tilesInUpdate.Remove(nextTileToUpdate);
                    }
                }
            }
        }

        private void UpdateTile(IntPoint tileLocation, CancellationToken ct)
        {
            // Local copies let Close clear the properties mid-update without this method seeing a
            // null partway through.
            var regionSource = RegionSource;
            var dbStore = DbStore;
            var sliceStore = SliceStore;
            var dataSource = DataSource;
            if (regionSource == null || dbStore == null || sliceStore == null || dataSource == null)
            {
                return;
            }
            // The timestamp is taken from the region holding the tile's top-left block and is
            // stored with both tiles to detect later changes.
            var sourceTimestamp = regionSource.GetRegionTimestamp(tileLocation.ToBlockRect(dbStore.TileSize).TopLeft.Region);
            // With no region at that location the stored database and slice tiles are removed.
            if (!regionSource.HasRegion(tileLocation.ToBlockRect(dbStore.TileSize).TopLeft.Region))
            {
                dbStore.RemoveTile(tileLocation);
                sliceStore.RemoveTile(tileLocation);
                return;
            }

            // Held while the tile is built and released in the finally block even if generation
            // throws.
            dbStore.HoldArea(tileLocation.ToBlockRect(dbStore.TileSize));
            try
            {
                byte[] sliceTileGeneratorOptionsHash;
                // Read under the lock because GenerateSliceOptions may replace the hash at any
                // time; the same value is stored with the tile.
                lock (_lock)
                    sliceTileGeneratorOptionsHash = _sliceTileGeneratorOptionsHash;
                // The slice tile is rebuilt when the source changed or the options differ from
                // those it was made with.
                if (sliceStore.GetTileTimestamp(tileLocation) != sourceTimestamp
                    || !sliceStore.GetTileHash(tileLocation).SequenceEqual(sliceTileGeneratorOptionsHash))
                {
                    // The database tile is rebuilt only when it lags the source, so a
                    // settings-only change reuses it.
                    if (dbStore.GetTileTimestamp(tileLocation) != sourceTimestamp)
                    {
                        (regionSource as ICache).HoldArea(tileLocation.ToBlockRect(dbStore.TileSize));
                        try
                        {
                            var dbLocation = tileLocation.ToBlockRect(dbStore.TileSize);
                            // The token lets Dequeue abort generation; the resulting exception
                            // reaches ProcessQueue, which drops the tile.
                            var dbTile = DbAreaGenerator.Generate(dbLocation.ToChunkRect(), dataSource, ct);
                            dbStore.SetTile(tileLocation, dbTile, sourceTimestamp);
                        }
                        finally
                        {
                            (regionSource as ICache).ReleaseArea(tileLocation.ToBlockRect(dbStore.TileSize));
                        }
                    }

                    // Built from the database store, which the block above has brought up to the
                    // source timestamp when needed.
                    var sliceTile = SliceTileGenerator.Generate(tileLocation.ToBlockRect(dbStore.TileSize).ToChunkRect(), dbStore, _sliceTileGeneratorOptions, ct);
                    sliceStore.SetTile(tileLocation, sliceTile, sourceTimestamp, sliceTileGeneratorOptionsHash);
                }
            }
            finally
            {
                dbStore.ReleaseArea(tileLocation.ToBlockRect(dbStore.TileSize));
            }
        }
    }
}
