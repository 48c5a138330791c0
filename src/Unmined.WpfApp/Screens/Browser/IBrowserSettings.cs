/*
 * Holds the folder browser's expanded folders and registered folders as replaceable collections.
 */
using System.Collections.Generic;

namespace Unmined.WpfApp.Screens.Browser
{
    public interface IBrowserSettings
    {
        ICollection<string> ExpandedFolders { set; get; }
        ICollection<IRegisteredFolder> RegisteredFolders { get; set; }
    }
}
