/*
 * Shows where the map view is centered as block, chunk and region coordinates, together with world
 * details read from the project's world properties. The view model subscribes to the assigned
 * map's PropertyChanged event. While it is active, each ContentLocation change restarts a one-shot
 * 50 ms timer at idle priority, and the timer's tick recomputes the three positions, so a burst of
 * panning produces one update. OnInitialize must run before the map raises changes, because the
 * handler uses the timer. It also moves the map to the spawn or player position and copies a
 * teleport command.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Threading;
using Caliburn.Micro;
using Unmined.Core.Instance;
using Unmined.Minecraft.Geometry;
using Unmined.WpfControls.Map.Infrastructure;
using Unmined.WpfApp.Misc;

namespace Unmined.WpfApp.Screens.MapTools
{
    public class MapNavigationViewModel : Screen
    {
        private BlockPoint _blockPosition;
        private ChunkPoint _chunkPosition;
        private IMap _map;
        private RegionPoint _regionPosition;
        private DispatcherTimer _timer;

        /// <summary>
        /// Copies a /tp command aimed at the center of the block under the view center, at a fixed
        /// height of 255. For example, ContentLocation (-3.2, 7.9) gives "/tp -3.5 255 7.5".
        /// Invariant culture keeps the decimal separator a dot in any locale.
        /// </summary>
        public void CopyBlockPosition()
        {
            const int yCoord = 255;
            Clipboard.SetData(DataFormats.Text,
                              string.Format(CultureInfo.InvariantCulture, "/tp {0} {1} {2}",
                                            Math.Floor(Map.ContentLocation.X) + 0.5, yCoord,
                                            Math.Floor(Map.ContentLocation.Y) + 0.5));
        }

        public BlockPoint BlockPosition
        {
            get { return _blockPosition; }
            set
            {
                if (value.Equals(_blockPosition)) return;
                _blockPosition = value;
                NotifyOfPropertyChange(() => BlockPosition);
            }
        }

        public ChunkPoint ChunkPosition
        {
            get { return _chunkPosition; }
            set
            {
                if (value.Equals(_chunkPosition)) return;
                _chunkPosition = value;
                NotifyOfPropertyChange(() => ChunkPosition);
            }
        }

        public IMap Map
        {
            get { return _map; }
            set
            {
                if (Equals(value, _map)) return;

                // Unsubscribing from the old map stops it from driving updates, and its event no
                // longer holds a reference to this view model.
                if (_map != null)
                {
                    _map.PropertyChanged -= MapOnPropertyChanged;
                }

                _map = value;

                if (_map != null)
                {
                    _map.PropertyChanged += MapOnPropertyChanged;
                }

                NotifyOfPropertyChange(() => Map);
            }
        }

        public RegionPoint RegionPosition
        {
            get { return _regionPosition; }
            set
            {
                if (value.Equals(_regionPosition)) return;
                _regionPosition = value;
                NotifyOfPropertyChange(() => RegionPosition);
            }
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            // Needs ProjectDimension with a project and world loaded. These values are read once
            // on each activation.
            var worldProperties = ProjectDimension.Project.World.WorldProperties;
            LevelSeed = worldProperties.RandomSeed.ToString();
            SpawnPosition = worldProperties.SpawnPosition;
            PlayerPosition = worldProperties.PlayerPosition;
            GeneratorName = worldProperties.GeneratorName;
            GeneratorVersion = worldProperties.GeneratorVersion;
            GeneratorOptions = worldProperties.GeneratorOptions;
            // Picks up map movement that happened while inactive, because MapOnPropertyChanged
            // ignores changes at that time.
            Update();
        }

        private string _generatorVersion;
        private string _generatorOptions;

        public string GeneratorVersion
        {
            get { return _generatorVersion; }
            set
            {
                if (value == _generatorVersion) return;
                _generatorVersion = value;
                NotifyOfPropertyChange(() => GeneratorVersion);
            }
        }

        public string GeneratorOptions
        {
            get { return _generatorOptions; }
            set
            {
                if (value == _generatorOptions) return;
                _generatorOptions = value;
                NotifyOfPropertyChange(() => GeneratorOptions);
            }
        }

        public string GeneratorName
        {
            get { return _generatorName; }
            set
            {
                if (value == _generatorName) return;
                _generatorName = value;
                NotifyOfPropertyChange(() => GeneratorName);
            }
        }

        /// <summary>
        /// Shows only X and Z, with group separators in the current culture. For example, X 12345
        /// and Z -678 give "12,345, -678" under an English culture.
        /// </summary>
        public string PlayerPositionText
        {
            get
            {
                return string.Format("{0:N0}, {1:N0}", PlayerPosition.X, PlayerPosition.Z);
            }
        }

        public void GoToSpawnPosition()
        {
            // Map must be set, or this throws.
            Map.ContentLocation = SpawnPosition.ToPoint();
        }

        public void GoToPlayerPosition()
        {
            Map.ContentLocation = PlayerPosition.ToPoint();
        }

        public string SpawnPositionText
        {
            get
            {
                return string.Format("{0:N0}, {1:N0}", SpawnPosition.X, SpawnPosition.Z);
            }
        }

        private BlockPoint _playerPosition;
        private BlockPoint _spawnPosition;
        private string _levelSeed;
        private string _generatorName;

        public BlockPoint PlayerPosition
        {
            get { return _playerPosition; }
            set
            {
                if (value.Equals(_playerPosition)) return;
                _playerPosition = value;
                NotifyOfPropertyChange(() => PlayerPosition);
            }
        }

        public BlockPoint SpawnPosition
        {
            get { return _spawnPosition; }
            set
            {
                if (value.Equals(_spawnPosition)) return;
                _spawnPosition = value;
                NotifyOfPropertyChange(() => SpawnPosition);
            }
        }

        public string LevelSeed
        {
            get { return _levelSeed; }
            set
            {
                if (value == _levelSeed) return;
                _levelSeed = value;
                NotifyOfPropertyChange(() => LevelSeed);
            }
        }

        public ProjectDimension ProjectDimension { get; set; }

        /// <summary>
        /// Stops any pending tick so no update runs while inactive. It relies on OnInitialize
        /// having created the timer.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            _timer.Stop();
            base.OnDeactivate(close);
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // Works as a debounce: the tick stops the timer itself, and each location change calls
            // Start again, which resets the 50 ms interval. The update therefore waits until
            // movement pauses and the dispatcher is idle.
            _timer = new DispatcherTimer(
                TimeSpan.FromMilliseconds(50),
                DispatcherPriority.ApplicationIdle,
                (s, a) =>
                    {
                        _timer.Stop();
                        Update();
                    },
                Dispatcher.CurrentDispatcher);
        }

        private void MapOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only location changes made while active matter. Every other property name is
            // ignored.
            if (IsActive && propertyChangedEventArgs.PropertyName == "ContentLocation")
            {
                _timer.Start();
            }
        }

        private void Update()
        {
            // With no map, the positions keep their last values.
            if (Map == null) return;

            // Chunk and region both come from this single block point, so the three displayed
            // positions always agree.
            BlockPoint p = Map.ContentLocation.ToBlockPoint();
            BlockPosition = p;
            ChunkPosition = p.Chunk;
            RegionPosition = p.Region;
        }
    }
}
