// Stand-in for DevExpress WPF v10.1 (not served by any registry): only what DorbeRex uses, built on plain WPF controls.
using System.ComponentModel;

namespace DevExpress.Xpf.Docking.Base
{
    /// <summary>Data of a cancellable dock item action, such as closing a panel.</summary>
    public class ItemCancelEventArgs : CancelEventArgs
    {
        internal ItemCancelEventArgs(BaseLayoutItem item)
        {
            Item = item;
        }

        /// <summary>Gets the item the action applies to.</summary>
        public BaseLayoutItem Item { get; }
    }
}
