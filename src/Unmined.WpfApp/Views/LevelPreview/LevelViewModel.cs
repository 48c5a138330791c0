/*
 * Hosts a level's info and preview screens and opens the project for PathName on first
 * initialization. OnInitialize creates both child screens, passes DimensionId to the preview and
 * activates it. It then loads the project from UnminedInstance and hands its world and project to
 * them, so PathName and DimensionId must be set before initialization. While the screen is active,
 * a half-second timer samples the global RegionChunkSource.ChunksRead counter to report a
 * chunks-per-second rate and a loading flag. Deactivation stops the timer, and closing drops the
 * project.
 */
using BizKit.Data.Model;
using Caliburn.Micro;
using System;
using System.ComponentModel.Composition;
using System.Threading;
using Unmined.Core.Instance;
using Unmined.Minecraft.World;

namespace Unmined.WpfApp.Views.LevelPreview
{
	public class LevelViewModel : Conductor<Screen>.Collection.OneActive
	{
		public Metapacks.MetapackBlocksViewModel BlocksView { get; set; }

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

		public string DimensionId
		{
			get { return _dimensionId; }
			set
			{
				if (value == _dimensionId) return;
				_dimensionId = value;
				NotifyOfPropertyChange(() => DimensionId);
			}
		}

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

		public override void NotifyOfPropertyChange(string propertyName = null)
		{
			base.NotifyOfPropertyChange(propertyName);
		}

		protected override void OnActivate()
		{
			base.OnActivate();

			// The callback runs every 0.5 s on a thread-pool thread. While the last sample is 0
			// (as on the first tick), it only records a baseline. Example: 600 more chunks read
			// over 0.5 s gives 1200 per second.
			_cpsTimer =
				new Timer(state =>
				{
					var value = RegionChunkSource.ChunksRead;
					if (_lastCpsValue != 0)
					{
						ChunksPerSecond = (int)
							((double)(value - _lastCpsValue) / (DateTime.Now - _lastCpsCheck).TotalSeconds);
						// Loading is reported whenever the rate is non-zero; a counter that stops
						// advancing turns it off.
						ChunksLoading = ChunksPerSecond != 0;
					}
					_lastCpsCheck = DateTime.Now;
					_lastCpsValue = value;
				},
					null,
					TimeSpan.FromSeconds(0.5),
					TimeSpan.FromSeconds(0.5));
		}

		protected override void OnDeactivate(bool close)
		{
			base.OnDeactivate(close);

			// The timer is disposed on every deactivation and recreated in OnActivate.
			if (_cpsTimer != null) _cpsTimer.Dispose();
			_cpsTimer = null;

			if (close)
				Project = null;
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();

			LevelInfoViewModel = IoC.Get<LevelInfoViewModel>();
			Items.Add(LevelInfoViewModel);

			LevelPreviewViewModel = IoC.Get<LevelPreviewViewModel>();
			// Copied once here; later DimensionId changes are not passed to the preview.
			LevelPreviewViewModel.DimensionId = DimensionId;
			Items.Add(LevelPreviewViewModel);

			ActivateItem(LevelPreviewViewModel);

			Open(PathName);
		}

		private void Open(string pathName)
		{
			// Clearing first forces a change notification even if GetProject returns the same
			// instance.
			Project = null;
			Project = UnminedInstance.GetProject(pathName);
			LevelInfoViewModel.World = Project.World;
			LevelPreviewViewModel.Project = Project;
		}

		private bool _chunksLoading;
		private int _chunksPerSecond;
		private Timer _cpsTimer;
		private string _dimensionId;
		private DateTime _lastCpsCheck;
		private long _lastCpsValue;
		private string _pathName;
		private Project _project;
	}
}
