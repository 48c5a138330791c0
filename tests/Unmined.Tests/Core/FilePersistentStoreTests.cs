/*
 * Checks FilePersistentStore over a temp folder that the constructor fills with two valid metapack
 * files and one truncated file, and that Dispose deletes recursively. The tests expect each
 * readable .json file to become an enabled item, the broken file to be skipped, and a missing
 * folder to give no items. On Refresh, the store is expected to update the item of a changed file
 * in place and to add and remove items for new and deleted files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Unmined.Core.Metapacks;
using Unmined.Core.Persist;
using Xunit;

namespace Unmined.Tests.Core
{
    public class FilePersistentStoreTests : IDisposable
    {
        /// <summary>
        /// xUnit creates one instance per test, so the GUID gives every test its own fresh folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "unmined-store-" + Guid.NewGuid().ToString("N"));

        public FilePersistentStoreTests()
        {
            Directory.CreateDirectory(_folder);
            Write("a.json", "{'DisplayName':'A'}");
            Write("b.json", "{'DisplayName':'B'}");
            // The JSON stops after the property name, so it cannot be parsed.
            Write("broken.json", "{'DisplayName':");
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ReadsEveryJsonFileAndSkipsBrokenOnes()
        {
            var store = new FilePersistentStore<IMetapack>(ShippedData.Factory, _folder);

            Assert.Equal(new[] { "A", "B" }, Names(store));
            Assert.All(store.Items, item => Assert.True(item.IsEnabled));
            // A folder that does not exist is expected to give an empty store, not an exception.
            Assert.Empty(new FilePersistentStore<IMetapack>(ShippedData.Factory, Path.Combine(_folder, "missing")).Items);
        }

        [Fact]
        public void RefreshUpdatesChangedAddsNewAndRemovesDeletedFiles()
        {
            var store = new FilePersistentStore<IMetapack>(ShippedData.Factory, _folder);
            var a = store.Items.First();
            var changes = new List<string>();
            a.PropertyChanged += (sender, args) => changes.Add(args.PropertyName);
            Write("a.json", "{'DisplayName':'A2'}");
            Write("c.json", "{'DisplayName':'C'}");
            File.Delete(Path.Combine(_folder, "b.json"));

            store.Refresh();

            Assert.Equal(new[] { "A2", "C" }, Names(store));
            // The item for a.json is expected to be the same object, updated in place, and to
            // raise PropertyChanged once, for Entity only.
            Assert.Same(a, store.Items.First());
            Assert.Equal(new[] { "Entity" }, changes);
        }

        private static IEnumerable<string> Names(IFilePersistentStore<IMetapack> store)
        {
            // The names are sorted, so the order in which the store reads its files does not
            // affect the comparison.
            return store.Items.Select(item => item.Entity.DisplayName).OrderBy(name => name);
        }

        private void Write(string name, string json)
        {
            File.WriteAllText(Path.Combine(_folder, name), json);
        }
    }
}
