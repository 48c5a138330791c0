/*
 * Builds a lazily filled tree for browsing folders towards Minecraft worlds. Each folder lists any
 * directory holding level.dat as a world item, including those under a Minecraft\saves subfolder,
 * plus subfolders that themselves contain folders. RefreshItems merges a fresh listing into the
 * bound collection and keeps existing nodes whose full path matches, so their expansion state and
 * loaded children survive. A dimension node hands back, through GetViewModel, a LevelViewModel set
 * to its path and dimension id.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using Caliburn.Micro;

namespace Unmined.WpfApp.Screens.Browser.BrowserItems
{
    /// <summary>
    /// DisplayName is recomputed on each read from GetDisplayName, and GetViewModel returns null
    /// unless a subclass supplies a screen for the node.
    /// </summary>
    public abstract class BrowserItem : PropertyChangedBase
    {
        public string DisplayName
        {
            get { return GetDisplayName(); }
        }

        public int SortGroup { get; set; }

        public abstract string GetDisplayName();

        public virtual Screen GetViewModel()
        {
            return null;
        }
    }

    public class FileBrowserItem : BrowserItem
    {
        private readonly string _fullPathName;
        private readonly string _name;

        protected FileBrowserItem(string fullPathName)
        {
            _fullPathName = fullPathName;
            // If the file name cannot be taken from the path, the whole path serves as the name.
            try
            {
                _name = System.IO.Path.GetFileName(FullPathName);
            }
            catch (System.Exception)
            {
                _name = fullPathName;
            }
        }

        public string FullPathName
        {
            get { return _fullPathName; }
        }

        public string Name
        {
            get { return _name; }
        }

        public override string GetDisplayName()
        {
            return Name;
        }
    }

    public class FolderBrowserItem : FileBrowserItem
    {
        private bool _isExpanded;
        private BindableCollection<BrowserItem> _items;

        public FolderBrowserItem(string fullPathName)
            : base(fullPathName)
        {
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (value.Equals(_isExpanded)) return;
                _isExpanded = value;
                NotifyOfPropertyChange(() => IsExpanded);
            }
        }

        /// <summary>
        /// The collection is created and filled on first read; _items is assigned before
        /// RefreshItems runs, because RefreshItems reads Items itself.
        /// </summary>
        public BindableCollection<BrowserItem> Items
        {
            get
            {
                if (_items == null)
                {
                    _items = new BindableCollection<BrowserItem>();
                    RefreshItems();
                }
                return _items;
            }
        }

        public virtual void RefreshItems()
        {
            // Sorts by SortGroup, then by name, and swaps in any existing node with the same full
            // path; every item GetItems returns must be a FileBrowserItem, since each is cast to
            // compare paths.
            List<BrowserItem> items = GetItems().OrderBy(item => item.SortGroup).ThenBy(item => item.DisplayName)
                .Select(item => Items.OfType<FileBrowserItem>().FirstOrDefault(old => old.FullPathName == ((FileBrowserItem)item).FullPathName) ?? item)
                .ToList();
            // Stale items are removed first, copied to a list so the collection is not changed
            // while it is being enumerated.
            foreach (BrowserItem item in Items.Except(items).ToList())
                Items.Remove(item);
            // Inserts wherever the current entry differs: old [A, C] and new [A, B, C] keep A,
            // find C at index 1 and insert B there.
            for (int i = 0; i < items.Count; i++)
                if (i == Items.Count || Items[i] != items[i])
                    Items.Insert(i, items[i]);
        }

        protected virtual List<BrowserItem> GetItems()
        {
            var items = new List<BrowserItem>();

            // A missing folder yields an empty list.
            if (!System.IO.Directory.Exists(FullPathName))
                return items;

            if (System.IO.Directory.Exists(FullPathName + "\\Minecraft\\saves"))
                foreach (string path in System.IO.Directory.EnumerateDirectories(FullPathName + "\\Minecraft\\saves"))
                {
                    if (System.IO.File.Exists(System.IO.Path.Combine(path, "level.dat")))
                    {
                        items.Add(new MinecraftLevelBrowserItem(path));
                    }
                }

            foreach (string path in System.IO.Directory.EnumerateDirectories(FullPathName))
            {
                if (System.IO.File.Exists(System.IO.Path.Combine(path, "level.dat")))
                {
                    items.Add(new MinecraftLevelBrowserItem(path));
                }
                else
                {
                    // A plain folder is listed only if it has subfolders, and one that denies
                    // access is left out.
                    try
                    {
                        if (System.IO.Directory.EnumerateDirectories(path, "*.*").Any())
                            items.Add(new FolderBrowserItem(path));
                    }
                    catch (System.UnauthorizedAccessException)
                    {
                    }
                }
            }

            return items;
        }
    }

    public class MinecraftDimensionBrowserItem : FileBrowserItem
    {
        public MinecraftDimensionBrowserItem(string fullPathName, string dimensionId)
            : base(fullPathName)
        {
            DimensionId = dimensionId;
        }

        public string DimensionId { get; private set; }

        public override string GetDisplayName()
        {
            // The id "." is shown as (Overworld).
            return DimensionId == "." ? "(Overworld)" : DimensionId;
        }

        public override Screen GetViewModel()
        {
            var viewModel = IoC.Get<LevelPreview.LevelViewModel>();
            viewModel.PathName = FullPathName;
            viewModel.DimensionId = DimensionId;
            return viewModel;
        }
    }
}
