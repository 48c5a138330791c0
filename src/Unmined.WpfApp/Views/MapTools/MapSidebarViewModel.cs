/*
 * Hosts the map tool screens in a conductor with one active screen and passes shared map data down
 * to them. OnInitialize creates the SaveImage and GoogleMaps screens through IoC and copies the
 * current values into them. It activates SaveImage and adds GoogleMaps as an inactive item. After
 * that, the NotifyOfPropertyChange override forwards each changed property to the child screens,
 * so setting a property here updates them.
 */
using Caliburn.Micro;
using System.ComponentModel.Composition;
using Unmined.Core.Tiles.Db;
using Unmined.Core.Tiles.Slice;
using Unmined.Core.Render.Terrain;
using Unmined.Core.Instance;
using Unmined.Minecraft.World;

namespace Unmined.WpfApp.Views.MapTools
{
	public class MapSidebarViewModel: Conductor<IScreen>.Collection.OneActive
	{

		private DbStore _dbStore;
		private ProjectDimension _projectDimension;
		private Dimension _regions;
		private SliceStore _sliceStore;
		private TerrainRenderer _terrainRenderer;

		public MapSidebarViewModel()
		{

		}

		public BlockFilterViewModel BlockFilter { get; set; }

		public DbStore DbStore
		{
			get { return _dbStore; }
			set
			{
				if(Equals(value, _dbStore))
					return;
				_dbStore = value;
				NotifyOfPropertyChange(() => DbStore);
			}
		}

		public GoogleMapsViewModel GoogleMaps { get; set; }

		public ProjectDimension ProjectDimension
		{
			get { return _projectDimension; }
			set
			{
				if(Equals(value, _projectDimension))
					return;
				_projectDimension = value;
				NotifyOfPropertyChange(() => ProjectDimension);
			}
		}

		public Dimension Regions
		{
			get { return _regions; }
			set
			{
				if(Equals(value, _regions))
					return;
				_regions = value;
				NotifyOfPropertyChange(() => Regions);
			}
		}

		public SaveImageViewModel SaveImage { get; set; }

		public SliceStore SliceStore
		{
			get { return _sliceStore; }
			set
			{
				if(Equals(value, _sliceStore))
					return;
				_sliceStore = value;
				NotifyOfPropertyChange(() => SliceStore);
			}
		}

		public TerrainRenderer TerrainRenderer
		{
			get { return _terrainRenderer; }
			set
			{
				if(Equals(value, _terrainRenderer))
					return;
				_terrainRenderer = value;
				NotifyOfPropertyChange(() => TerrainRenderer);
			}
		}

		/// <summary>
		/// Forwarding matches the property names raised by this class's setters. GoogleMaps
		/// receives only ProjectDimension and renderer options this way; its SliceSource is set
		/// once, in OnInitialize.
		/// </summary>
		public override void NotifyOfPropertyChange(string propertyName = null)
		{
			base.NotifyOfPropertyChange(propertyName);
			if(propertyName == "ProjectDimension")
			{
				// Before OnInitialize the child screens are null, so earlier assignments are only
				// stored here and copied in during initialization.
				if(SaveImage != null)
					SaveImage.ProjectDimension = ProjectDimension;
				if(GoogleMaps != null)
					GoogleMaps.ProjectDimension = ProjectDimension;
			}
			if(propertyName == "TerrainRenderer")
			{
				if(SaveImage != null)
					SaveImage.TerrainRenderer = TerrainRenderer;
				// TerrainRenderer is dereferenced, so it must not be set to null once GoogleMaps
				// exists.
				if(GoogleMaps != null)
					GoogleMaps.RendererOptions = TerrainRenderer.Options;
			}
			if(propertyName == "SliceStore")
			{
				if(SaveImage != null)
					SaveImage.SliceStore = SliceStore;
			}
			if(propertyName == "DbStore")
			{
				if(SaveImage != null)
					SaveImage.DbStore = DbStore;
			}
			if(propertyName == "Regions")
			{
				if(SaveImage != null)
					SaveImage.Regions = Regions;
			}
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();
			// SaveImage becomes the active item. GoogleMaps is added to Items without being
			// activated, and TerrainRenderer must already be set because its Options are read
			// here.
			SaveImage = IoC.Get<SaveImageViewModel>();
			SaveImage.ProjectDimension = ProjectDimension;
			SaveImage.TerrainRenderer = TerrainRenderer;
			SaveImage.SliceStore = SliceStore;
			SaveImage.DbStore = DbStore;
			SaveImage.Regions = Regions;
			ActivateItem(SaveImage);
			GoogleMaps = IoC.Get<GoogleMapsViewModel>();
			GoogleMaps.SliceSource = SliceStore;
			GoogleMaps.RendererOptions = TerrainRenderer.Options;
			GoogleMaps.ProjectDimension = ProjectDimension;
			Items.Add(GoogleMaps);
		}
	}
}
