using System.Collections.Generic;

namespace Unmined.WpfApp.Views.Browser
{
    public interface IBrowserSettings
    {
        ICollection<string> ExpandedFolders { set; get; }
        ICollection<IRegisteredFolder> RegisteredFolders { get; set; }
    }
}
