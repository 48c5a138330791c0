/*
 * Declares four WPF user controls for the metapack screens, each a partial class whose constructor
 * only loads its XAML-defined content.
 */
namespace Unmined.WpfApp.Screens.Metapacks {
    
    
    /// <summary>
    /// BlockInfoView
    /// </summary>
    public partial class BlockInfoView : System.Windows.Controls.UserControl {
        
        public BlockInfoView() {
            // InitializeComponent builds the control's elements from its paired XAML, so it must
            // run before any named element is touched.
            InitializeComponent();
        }
    }
    
    /// <summary>
    /// BlockView
    /// </summary>
    public partial class BlockView : System.Windows.Controls.UserControl {
        
        public BlockView() {
            InitializeComponent();
        }
    }
    
    /// <summary>
    /// MetapackInfoView
    /// </summary>
    public partial class MetapackInfoView : System.Windows.Controls.UserControl {
        
        public MetapackInfoView() {
            InitializeComponent();
        }
    }
    
    /// <summary>
    /// MetapacksView
    /// </summary>
    public partial class MetapacksView : System.Windows.Controls.UserControl {
        
        public MetapacksView() {
            // Without this call the view would render empty.
            InitializeComponent();
        }
    }
}
