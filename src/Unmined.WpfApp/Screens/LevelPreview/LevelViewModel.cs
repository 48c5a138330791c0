/*
 * Hosts one world's screens: a level info tab and a preview tab, both bound to the project
 * obtained for PathName. PathName, and optionally DimensionId, must be set before the first
 * activation, because initialization opens the project, picks the dimension and activates the
 * preview. A half-second background timer samples the global chunk-read counter to publish chunks
 * per second, a loading flag and process memory. Closing stops the timer and drops the project and
 * both tabs.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Threading;
using BizKit.Data.Model;
using Caliburn.Micro;
using Unmined.Core.Instance;
using Unmined.Minecraft.World;
using Unmined.WpfApp.Screens.Metapacks;

namespace Unmined.WpfApp.Screens.LevelPreview
{
    public class LevelViewModel: Conductor<Screen>.Collection.OneActive
    {
        private bool _chunksLoading;
        private int _chunksPerSecond;
        private DispatcherTimer _cpsTimer;
        private DateTime _lastCpsCheck;
        /// <summary>
        /// Counter value at the previous tick. Zero means no sample yet, so the first tick only
        /// records a baseline.
        /// </summary>
        private long _lastCpsValue;
        private string _pathName;
        private Project _project;
        private int _memoryUsage;

        public MetapackBlocksViewModel BlocksView { get; set; }

        public bool ChunksLoading
        {
            get { return _chunksLoading; }
            set
            {
                if (value.Equals(_chunksLoading)) return;
                _chunksLoading = value;
                NotifyOfPropertyChange(() => ChunksLoading);
            }
        }

        public int MemoryUsage
        {
            get { return _memoryUsage; }
            set
            {
                if (value == _memoryUsage) return;
                _memoryUsage = value;
                NotifyOfPropertyChange(() => MemoryUsage);
            }
        }

        public int ChunksPerSecond
        {
            get { return _chunksPerSecond; }
            set
            {
                if (value == _chunksPerSecond) return;
                _chunksPerSecond = value;
                NotifyOfPropertyChange(() => ChunksPerSecond);
            }
        }

        public string DimensionId { get; set; }

        [Import]
        public IFactory Factory { get; set; }

        public LevelInfoViewModel LevelInfoViewModel { get; set; }
        public LevelPreviewViewModel LevelPreviewViewModel { get; set; }

        public string PathName
        {
            get { return _pathName; }
            set
            {
                if (value == _pathName) return;
                _pathName = value;
                NotifyOfPropertyChange(() => PathName);
            }
        }

        public Project Project
        {
            get { return _project; }
            private set
            {
                if (Equals(value, _project)) return;
                _project = value;
                NotifyOfPropertyChange(() => Project);
            }
        }

        [Import]
        public UnminedInstance UnminedInstance { get; set; }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            if (close)
            {
                // Only a close tears down; a plain deactivation keeps the timer running and the
                // tabs in place.
                _cpsTimer.Stop();
                Project = null;
                Items.Remove(LevelInfoViewModel);
                Items.Remove(LevelPreviewViewModel);
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            _cpsTimer = new DispatcherTimer(TimeSpan.FromSeconds(0.5), DispatcherPriority.Background, (sender, args) =>
            {
                long lastCpsValue = RegionChunkSource.ChunksRead;
                if (_lastCpsValue != 0)
                {
                    // The rate is the counter delta over elapsed wall time. For example, 600 more
                    // chunks in 0.5 s gives 1200. While the counter stays at zero, no rate is
                    // computed.
                    ChunksPerSecond = (int)((lastCpsValue - _lastCpsValue)/(DateTime.Now - _lastCpsCheck).TotalSeconds);
                    ChunksLoading = ChunksPerSecond != 0;
                }
                _lastCpsCheck = DateTime.Now;
                _lastCpsValue = lastCpsValue;
                // Working set in decimal megabytes, for example 250,000,000 bytes reads as 250.
                MemoryUsage = (int)(Environment.WorkingSet / 1000 / 1000);
            }, Dispatcher.CurrentDispatcher);

            LevelInfoViewModel = IoC.Get<LevelInfoViewModel>();
            LevelPreviewViewModel = IoC.Get<LevelPreviewViewModel>();
            // Open needs both child view models, so they are fetched first. The preview is then
            // made the visible tab.
            Open(PathName);
            Items.Add(LevelInfoViewModel);
            Items.Add(LevelPreviewViewModel);
            ActivateItem(LevelPreviewViewModel);
            _cpsTimer.Start();
        }

        private void Open(string pathName)
        {
            // Clearing first makes a change notification fire even when GetProject returns the
            // same instance again.
            Project = null;

            Project = UnminedInstance.GetProject(pathName);

            LevelInfoViewModel.World = Project.World;

            string[] dimensionIds = Project.World.EnumDimensionIds().ToArray();
            // Uses the first dimension when DimensionId is null or not present in this world.
            string dimensionId = dimensionIds.Contains(DimensionId) ? DimensionId : dimensionIds.First();
            LevelPreviewViewModel.Configure(new LevelPreviewViewModel.Configuration
                {
                    ProjectDimension = Project.GetDimension(dimensionId)
                });
        }
    }
}
