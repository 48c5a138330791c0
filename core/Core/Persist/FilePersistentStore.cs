/*
 * Mirrors a folder of JSON files as an observable list of entities, one per file that deserialises
 * through the factory. Refresh, run on construction, reconciles the list with the disk: items
 * whose file is gone or no longer reads are removed, survivors get their re-read entity in place,
 * and new files are appended. Each item wraps its entity in FileEntity. Its IsEnabled flag starts
 * true and survives refreshes, since only the entity is replaced.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using BizKit.Data.Model;

namespace Unmined.Core.Persist
{
    public class FilePersistentStore<T> : IFilePersistentStore<T> where T : class
    {
        private readonly IFactory _factory;
        private readonly string _folderPath;
        private readonly ObservableCollection<IFilePersistentEntity<T>> _items = new ObservableCollection<IFilePersistentEntity<T>>();

        public FilePersistentStore(IFactory factory, string folderPath)
        {
            _factory = factory;
            _folderPath = folderPath;
            Refresh();
        }

        public IEnumerable<IFilePersistentEntity<T>> Items
        {
            get { return _items; }
        }

        public void Refresh()
        {
            // A missing folder counts as an empty one, so every item is dropped.
            var files = Directory.Exists(_folderPath)
                ? Directory.GetFiles(_folderPath, "*.json").OrderBy(path => path, StringComparer.Ordinal).ToList()
                : new List<string>();

            // ToList snapshots the matches so items can be removed while looping.
            foreach (var gone in _items.Where(item => !files.Contains(item.FileName)).ToList())
            {
                _items.Remove(gone);
            }

            foreach (var path in files)
            {
                var entity = Read(path);
                // The cast holds because this class only ever adds FileEntity items.
                var existing = (FileEntity)_items.FirstOrDefault(item => item.FileName == path);
                if (entity == null)
                {
                    if (existing != null) _items.Remove(existing);
                }
                else if (existing != null)
                {
                    existing.SetEntity(entity);
                }
                else
                {
                    // New files go to the end, so after several refreshes the list order need not
                    // match the sorted file order.
                    _items.Add(new FileEntity(path, entity));
                }
            }
        }

        private T Read(string path)
        {
            try
            {
                return _factory.DeserializeFromJson<T>(File.ReadAllText(path));
            }
            catch (Exception)
            {
                return null;
            }
        }

        private class FileEntity : IFilePersistentEntity<T>
        {
            private bool _isEnabled = true;

            public FileEntity(string fileName, T entity)
            {
                FileName = fileName;
                Entity = entity;
            }

            public event PropertyChangedEventHandler PropertyChanged;

            public T Entity { get; private set; }

            public string FileName { get; }

            public bool IsEnabled
            {
                get { return _isEnabled; }
                set
                {
                    if (value == _isEnabled) return;
                    _isEnabled = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsEnabled"));
                }
            }

            public void SetEntity(T entity)
            {
                Entity = entity;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Entity"));
            }
        }
    }
}
