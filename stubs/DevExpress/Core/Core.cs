// Stand-in for DevExpress WPF v10.1 (not served by any registry): only what DorbeRex uses, built on plain WPF controls.
using System.Windows.Controls;

namespace DevExpress.Xpf.Core
{
    /// <summary>Grid-wide data settings.</summary>
    public static class DXGridDataController
    {
        /// <summary>
        /// Gets or sets whether grids accept data calls (DataSource, RefreshData) from threads other than their own:
        /// when true such calls are marshalled to the grid's thread, when false (default) they throw.
        /// </summary>
        public static bool DisableThreadingProblemsDetection { get; set; }
    }

    /// <summary>A tab control holding <see cref="DXTabItem"/> pages.</summary>
    public class DXTabControl : TabControl
    {
    }

    /// <summary>One page of a <see cref="DXTabControl"/>.</summary>
    public class DXTabItem : TabItem
    {
    }
}
