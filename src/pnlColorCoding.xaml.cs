/*
 * Code-behind for a DevExpress docking LayoutPanel whose constructor only calls
 * InitializeComponent, so its content, layout and any bindings come from the matching XAML markup
 * rather than this class.
 */
using System.Windows;
using System.Windows.Controls;
using RennoRio.Business;
using System.Windows.Threading;
using System.Collections.Concurrent;
using DevExpress.Xpf.Docking;
using DorbeRex.Business;
using RennoRio.Controls;

namespace DorbeRex.Contents
{
    /// <summary>
    /// Interaction logic for pnlColorCoding.xaml
    /// </summary>
    public partial class pnlColorCoding : LayoutPanel
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public pnlColorCoding()
        {
            InitializeComponent();
        }

        #endregion Constructor
    }
}
