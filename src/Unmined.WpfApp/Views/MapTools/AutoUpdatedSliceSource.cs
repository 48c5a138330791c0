/*
 * Serves slice areas from a SliceStore, regenerating them from a database-area source when the
 * stored timestamp differs from the source's. Each request is widened to the whole store tile that
 * contains the chunk. If the source has chunks there and the timestamps differ, the tile's source
 * area is held while SliceAreaGenerator builds the slice, then released. The result is written
 * back to the store with the source timestamp. Bounds, presence and timestamp queries go straight
 * to the database source, while hold and release calls go to the slice store.
 */
using System;
using Unmined.Core.Db;
using Unmined.Minecraft.Geometry;
using Unmined.Minecraft.World;

namespace Unmined.WpfApp.Views.MapTools
{
	public class AutoUpdatedSliceSource : IHaveChunks<ISliceArea>, ICache
	{
		public event EventHandler<ChunkRect> AreaUpdated;

		public AutoUpdatedSliceSource(
			SliceStore sliceStore,
			IHaveChunks<IDbArea> dbSource,
			SliceAreaGeneratorOptions sliceOptions)
		{
			SliceStore = sliceStore;
			DbSource = dbSource;
			SliceAreaGeneratorOptions = sliceOptions;
		}

		public ChunkRect BoundsChunkRect { get { return DbSource.BoundsChunkRect; } }

		public IHaveChunks<IDbArea> DbSource { get; private set; }
		public SliceAreaGeneratorOptions SliceAreaGeneratorOptions { get; private set; }
		public SliceStore SliceStore { get; private set; }

		public ISliceArea GetChunk(ChunkPoint chunkLocation)
		{
			// Calculate ChunkRect of the SliceArea
			var blockRect = chunkLocation.ToBlockRect();
			// Snaps the chunk to its containing store tile: block rect to tile index, back to the
			// tile's full block rect, then to chunks.
			var intRect = blockRect.ToIntRect(SliceStore.AreaSize);
			var tileRect = intRect.ToBlockRect(SliceStore.AreaSize);
			var chunkRect = tileRect.ToChunkRect();

			if (!DbSource.HasChunks(chunkRect))
				return null;

			// Calculate timestamp of chunk from DbStore
			var timestamp = DbSource.GetChunkTimestamp(chunkLocation);

			// See if the stored SliceArea timestamp doesn't match the input DbArea timestamp
			var sliceTimestamp = SliceStore.GetChunkTimestamp(chunkLocation);
			// A matching timestamp means the stored slice is current and is returned as is.
			if (sliceTimestamp == timestamp)
				return SliceStore.GetChunk(chunkLocation);

			// If timestamps don't match then generate a new SliceArea and return it
			((ICache)DbSource).HoldArea(chunkRect.ToBlockRect());
			// DbSource must also implement ICache; the tile's area is held during generation and
			// released even if generation throws.
			SliceArea sliceArea;
			try
			{
				sliceArea = SliceAreaGenerator.Generate(chunkRect, DbSource, SliceAreaGeneratorOptions);
			}
			finally
			{
				((ICache)DbSource).ReleaseArea(chunkRect.ToBlockRect());
			}

			// Stored under the tile's top-left index with the source timestamp, so the next
			// request for this tile finds a match.
			SliceStore.SetRegion(
				chunkRect.ToBlockRect().ToIntRect(SliceStore.AreaSize).TopLeft,
				sliceArea,
				timestamp,
				new byte[0]);
			return sliceArea;
		}

		public DateTime GetChunkTimestamp(ChunkPoint chunkLocation)
		{
			return DbSource.GetChunkTimestamp(chunkLocation);
		}

		public bool HasChunk(ChunkPoint chunkLocation)
		{
			return DbSource.HasChunk(chunkLocation);
		}

		public bool HasChunks(ChunkRect chunkRect)
		{
			return DbSource.HasChunks(chunkRect);
		}

		public void HoldArea(BlockRect area)
		{
			SliceStore.HoldArea(area);
		}

		public void ReleaseArea(BlockRect area)
		{
			SliceStore.ReleaseArea(area);
		}
	}
}
